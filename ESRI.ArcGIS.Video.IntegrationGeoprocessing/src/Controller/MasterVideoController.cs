using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.GvParGeoprocessing.Controller;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Model;
using System.Collections.ObjectModel;
using System.IO;
using System;

namespace ESRI.ArcGIS.Video.IntegrationGeoprocessing.Controller
{
    public class MasterVideoController
    {
        public MasterVideoController() { }

        private ObservableCollection<IVideoItem> videoItems = new ObservableCollection<IVideoItem>();
        public ObservableCollection<IVideoItem> VideoItems
        {
            get { return videoItems; }
            set { videoItems = value; }
        }

        /// <summary>
        /// Returns true only for a well-formed non-file, non-UNC URI or for a local path whose file
        /// exists; any exception is reported as false.
        /// </summary>
        private bool ValidateUri(string uriString, ref string shortName, ref bool isStream, ref Uri uri)
        {
            try
            {
                // RelativeOrAbsolute lets plain file paths through as well as stream URLs.
                bool success = Uri.TryCreate(uriString, UriKind.RelativeOrAbsolute, out uri);

                if (success)
                {

                    bool bWellFormed = Uri.IsWellFormedUriString(uriString, UriKind.RelativeOrAbsolute);

                    // A stream needs a well-formed string and a scheme other than file or UNC;
                    // anything else is treated as a file path.
                    isStream = bWellFormed && !uri.IsFile && !uri.IsUnc;

                    // A stream keeps its full absolute URI as the name; a file keeps only its name
                    // without folder or extension, so "C:\clips\run 1.mpg" gives "run 1".
                    shortName = isStream ? uri.AbsoluteUri.ToString() : Path.GetFileNameWithoutExtension(uri.LocalPath);

                    if (!isStream)
                    {
                        // Checks the original string, not the parsed URI, so the path must exist
                        // as typed.
                        FileInfo FileInfo = new FileInfo(uriString);
                        if (!FileInfo.Exists)
                        {
                            return false;
                        }
                        else return true;

                    }
                    else if (isStream && bWellFormed) return true;
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (ArgumentException)
            {
                return false;
            }
            catch (PathTooLongException)
            {
                return false;
            }
            catch (NotSupportedException)
            {
                return false;
            }
            catch (UriFormatException)
            {
                return false;
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Opens either a Video File or a Remote Stream
        /// </summary>
        /// <param name="uriString">The Video or stream to open</param>
        public VideoItem CreateVideoItemVM(string uriString)
        {
            string shortName = string.Empty;
            bool isStream = false;
            Uri uri = null;

            if (!ValidateUri(uriString, ref shortName, ref isStream, ref uri))
            {
                return null;
            }

            // A stream's ShortName is the original string as typed, which can differ from the
            // absolute URI built during validation.
            VideoItemInfo info = new VideoItemInfo
            {
                ShortName = isStream ? uri.OriginalString : shortName,
                VideoFileType = isStream ? VideoFileType.Stream : VideoFileType.Archive,
                VideoID = Guid.NewGuid(),
                SourceUri = uri,
                IsFrameOutlineCorrectionEnabled = true
            };

            VideoItem newVideoItem = new VideoItem(info);

            VideoRecordingInfo recordInfo = new VideoRecordingInfo
            {
                IsVideoArchivingEnabled = false
            };

            // Archiving starts disabled; it is switched on only through StartRecording.
            newVideoItem.VideoRecordingController = new VideoRecordingController(newVideoItem,recordInfo);

            // The controller constructor reports failure through this flag rather than by
            // throwing, so it must be checked before use.
            bool success = false;
            newVideoItem.VideoMasterController = new GvParVideoMasterController(
                newVideoItem,
                ref success);
            if (!success) return null;

            // Both step sizes are four seconds.
            newVideoItem.VideoMasterController.VideoPlayerController.StepBackwardTimeIncrement = new TimeSpan(0, 0, 4);
            newVideoItem.VideoMasterController.VideoPlayerController.StepForwardTimeIncrement = new TimeSpan(0, 0, 4);

            VideoItems.Add(newVideoItem);

            return newVideoItem;
        }
    }
}
