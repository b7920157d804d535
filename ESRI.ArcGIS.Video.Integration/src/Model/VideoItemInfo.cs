using System;
using System.ComponentModel;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
using log4net;

namespace ESRI.ArcGIS.Video.Integration.Model
{
  /// <summary>
  /// Plain settings for one clip. Each setter raises PropertyChanged with only the property name,
  /// every time, even when the value is unchanged.
  /// </summary>
  public class VideoItemInfo : IVideoItemInfo, INotifyPropertyChanged
  {

    private static readonly ILog log = ESRI.ArcGIS.Video.Common.Logging.ApplicationLog.GetLog(typeof(VideoItemInfo));

    private int videoID;
    private Uri sourceUri;
    private String formattedSourceUri;
    private VideoFileType videoFileType;
    private String shortName;
    // video digitizing
    private bool isAddDefaultDataWhenDigitizingEnabled;
    private bool isDigitizingEnabled;
    private bool isFrameOutlineCorrectionEnabled;

    public event PropertyChangedEventHandler PropertyChanged;



    /// <summary>
    /// ID of the video item in the video layer
    /// </summary>
    public int VideoID 
    {
      get { return videoID; }
      set 
      { 
        videoID = value; 
        NotifyPropertyChanged("VideoID");
      }
    }

    /// <summary>
    /// source uri
    /// For a 'disk video' the uri is a local or network path e.g. C:\Temp\video1.gm
    /// For a 'streamed video' the url is a stream uri e.g. http://192.168.0.2:8090/mjpeg1 or rtsp://192.168.0.2:4444 
    /// </summary>
    public Uri SourceUri
    {
      get { return sourceUri; }
      set
      {
        sourceUri = value;
        // On null, FormattedSourceUri keeps whatever it held before.
        if ((sourceUri != null))
        {
          var isFile = sourceUri.IsFile || sourceUri.IsUnc;
          formattedSourceUri = isFile ? sourceUri.LocalPath : sourceUri.OriginalString;
        }
        // FormattedSourceUri raises no change of its own; listeners on SourceUri should read it
        // again.
        NotifyPropertyChanged("SourceUri");
      }
    }

    /// <summary>
    /// the sourceUri formatted according to VideoFileType
    /// e.g. for FileOnDisk without Uri escaping
    /// e.g. for LiveStream without Unc  
    /// </summary>
    public String FormattedSourceUri
    {
      get { return formattedSourceUri; }
    }


    /// <summary>
    /// VideoFileType denotes if the video item is  a location of files on disk (VideoFileType.FileOnDisk) or a stream source (VideoFileType.LiveStream)
    /// </summary>
    public VideoFileType VideoFileType
    {
      get { return videoFileType; }
      set
      {
        videoFileType = value;
        NotifyPropertyChanged("VideoFileType");
      }
    }


    /// <summary>
    /// the LiveStream indicator  
    /// </summary>
    public Boolean IsLiveStream
    {
      // Derived from VideoFileType and has no notification of its own; a VideoFileType change is
      // the signal to reread it.
      get{ return ((videoFileType == VideoFileType.Stream) ? true : false); }
    }

    /// <summary>
    /// the video item short name, e.g. Hi-Res_.mj2 
    /// </summary>
    public String ShortName
    {
      get { return shortName; }
      set
      {
        shortName = value;
        NotifyPropertyChanged("ShortName");
      }
    }

    /// <summary>
    /// denotes if geometries should be added for each video frame when digitizing toolbar editing is enabled
    /// </summary>
    public bool IsAddDefaultDataWhenDigitizingEnabled
    {
      get { return isAddDefaultDataWhenDigitizingEnabled; }
      set
      {
        isAddDefaultDataWhenDigitizingEnabled = value;
        NotifyPropertyChanged("IsAddDefaultDataWhenDigitizingEnabled");
      }
    }

    /// <summary>
    /// denotes if the video item is available in the digitizing controller e.g. for editing frame outlines
    /// </summary>
    public bool IsDigitizingEnabled
    {
      get { return isDigitizingEnabled; }
      set
      {
        isDigitizingEnabled = value;
        NotifyPropertyChanged("IsDigitizingEnabled");
      }
    }

    /// <summary>
    /// denotes if the video item is an orientation corrected video
    /// and the frame outline is corrected to appear like a standard rectangle on original video frames  
    /// </summary>
    public bool IsFrameOutlineCorrectionEnabled
    {
      get { return isFrameOutlineCorrectionEnabled; }
      set
      {
        isFrameOutlineCorrectionEnabled = value;
        NotifyPropertyChanged("IsFrameOutlineCorrectionEnabled");
      }
    }

    private void NotifyPropertyChanged(String propertyName)
    {
      // Nothing is raised while no handler is attached.
      if (null != PropertyChanged)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
      }
    }
  }
}
