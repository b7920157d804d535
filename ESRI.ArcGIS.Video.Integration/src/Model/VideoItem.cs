using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Integration.Model
{
  /// <summary>
  /// Holds a clip's info and the controllers that act on it. Every setter raises a change carrying
  /// the property name, the previous value and the new value.
  /// </summary>
  public class VideoItem : AbstractNotifyPropertyChanged, IVideoItem
  {
    private static readonly log4net.ILog log = ESRI.ArcGIS.Video.Common.Logging.ApplicationLog.GetLog(typeof(VideoItem));

    private IVideoItemInfo videoInfo;

    /// <summary>
    /// Controllers stay null until assigned through their setters; the constructor sets only the
    /// info.
    /// </summary>
    private IVideoBookmarkController videoBookmarkController;
    private IVideoDigitizingController videoDigitizingController;
    private IVideoGraphicsController videoGraphicsController;
    private IVideoGenerateImagesController videoGenerateImagesController;
    private IVideoMasterController videoMasterController;
    private IVideoRecordingController videoRecordingController;
    private IVideoTimeSyncController videoTimeSyncController;
    private IVideoXFormController videoXFormController;
   	private IVideoPanZoomController videoPanZoomController;


    /// <summary>
    /// Assigns through the property rather than the field, so the info change is raised here as
    /// well. A null info is accepted without a check.
    /// </summary>
    public VideoItem(IVideoItemInfo info)
    {
      VideoItemInfo = info;     
    }

    public IVideoItemInfo VideoItemInfo
    {
        get { return videoInfo; }
        set
        {
          // The previous value is read before overwriting so listeners get both. No equality check
          // is made, so assigning the same instance still raises a change.
          var oldValue = videoInfo;
          videoInfo = value;
          base.OnPropertyChanged("VideoItemInfo", oldValue, value);          
        }
    }

    public IVideoBookmarkController VideoBookmarkController
    {
      get { return videoBookmarkController; }
      set
      {
        var oldValue = videoBookmarkController;
        videoBookmarkController = value;
        base.OnPropertyChanged("VideoBookmarkController", oldValue, value);
      }
    }

    public IVideoDigitizingController VideoDigitizingController
    {
        get { return videoDigitizingController; }
        set
        {
          var oldValue = videoDigitizingController;
          videoDigitizingController = value;
          base.OnPropertyChanged("VideoDigitizingController", oldValue, value);          
        }
    }

    public IVideoGraphicsController VideoGraphicsController
    {
      get { return videoGraphicsController; }
      set
      {
        var oldValue = videoGraphicsController;
        videoGraphicsController = value;
        base.OnPropertyChanged("VideoGraphicsController", oldValue, value);
      }
    }

    public IVideoGenerateImagesController VideoGenerateImagesController
    {
      get { return videoGenerateImagesController; }
      set
      {
        var oldValue = videoGenerateImagesController;
        videoGenerateImagesController = value;
        base.OnPropertyChanged("VideoGenerateImagesController", oldValue, value);
      }
    }


    public IVideoMasterController VideoMasterController
    {
      get { return videoMasterController; }
      set
      {
        // Same order as the other setters: capture, assign, then notify, so listeners already see
        // the new value on the item.
        IVideoMasterController oldValue = videoMasterController;
        videoMasterController = value;
        base.OnPropertyChanged("VideoMasterController", oldValue, value); 
      }
    }

    public IVideoRecordingController VideoRecordingController
    {
        get { return videoRecordingController; }
        set
        {
          IVideoRecordingController oldValue = videoRecordingController;
          videoRecordingController = value;
          base.OnPropertyChanged("VideoRecordingController", oldValue, value);      
        }
    }

    public IVideoTimeSyncController VideoTimeSyncController
    {
        get { return videoTimeSyncController; }
        set
        {
          IVideoTimeSyncController oldValue = videoTimeSyncController;
          videoTimeSyncController = value;
          base.OnPropertyChanged("VideoTimeSyncController", oldValue, value); 
        }
    }

    public IVideoXFormController VideoXFormController
    {
      get { return videoXFormController; }
      set
      {
        IVideoXFormController oldValue = videoXFormController;
        videoXFormController = value;
        base.OnPropertyChanged("VideoXFormController", oldValue, value);
      }
    }

  	public IVideoPanZoomController VideoPanZoomController
  	{
      get { return videoPanZoomController; }
      set
      {
        IVideoPanZoomController oldValue = videoPanZoomController;
        videoPanZoomController = value;
        base.OnPropertyChanged("VideoPanZoomController", oldValue, value);
      }
  	}
  }
}
