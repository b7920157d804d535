/*
 * Holds the recording settings for a video session (live-stream flags, recording rate, output
 * directory, file extension, a CSV metadata file path, and platform, frame center and frame
 * outline feature class targets) and checks the user-entered path strings through IDataErrorInfo.
 * Each setter stores its value and raises PropertyChanged with the property's name. When a binding
 * asks the indexer about one of the three FCNameString properties, the text becomes a feature
 * class name, is checked by IsNameAndWorkspaceValid, and, if the class already exists, is checked
 * for geometry type. Only a name that passes is written into the matching typed FCName property.
 * The metadata path is checked for an existing directory and a .csv file name.
 */
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Video.Common.Extensions;
using System.Windows;

namespace ESRI.ArcGIS.Video.Integration.Model
{
    /// <summary>
    /// Validation messages come only from the per-property indexer below, and the object-level
    /// Error is always null.
    /// </summary>
    public class VideoRecordingInfo : IVideoRecordingInfo, INotifyPropertyChanged, IDataErrorInfo
    {
        //Xceed's WatermarkTextBox does not process well PropertyChanged(null) after trigger on Validation fail (error on the Validation Error), so the Name of the property entered is required
        private static readonly log4net.ILog
           log = ESRI.ArcGIS.Video.Common.Logging.ApplicationLog.GetLog(typeof(VideoRecordingInfo));

        /// <summary>
        /// Each constant serves both as its setter's notification name and as the indexer's
        /// columnName match, so a property whose name drifts from its constant is no longer
        /// validated.
        /// </summary>
        private const string MetadataRecordingFilePathPropertyName = "MetadataRecordingFilePath";
        private const string PlatformFCNameStringPropertyName = "PlatformFCNameString";
        private const string frameCenterFCNameStringPropertyName = "FrameCenterFCNameString";
        private const string frameOutlineFCNameStringPropertyName = "FrameOutlineFCNameString";

        #region Properties

        private bool isRecordingLiveStream;
        public bool IsRecordingLiveStream
        {
            get { return isRecordingLiveStream; }
            // Setters here raise PropertyChanged on every assignment, even when the new value
            // equals the old one.
            set
            {
                isRecordingLiveStream = value;
                NotifyPropertyChanged("IsRecordingLiveStream");
            }
        }

        private bool isVideoArchivingEnabled;
        public bool IsVideoArchivingEnabled
        {
            get { return isVideoArchivingEnabled; }
            set
            {
                isVideoArchivingEnabled = value;
                NotifyPropertyChanged("IsVideoArchivingEnabled");
            }
        }

        private int recordingRate;
        public int RecordingRate
        {
            get { return recordingRate; }
            set
            {
                recordingRate = value;
                NotifyPropertyChanged("RecordingRate");
            }
        }

        private DirectoryInfo liveStreamOutputDirectory;
        public DirectoryInfo LiveStreamOutputDirectory
        {
            get { return liveStreamOutputDirectory; }
            set
            {
                liveStreamOutputDirectory = value;
                NotifyPropertyChanged("LiveStreamOutputDirectory");
            }
        }


        private VideoFileExtensions selectedVideoFileExtension;
        public VideoFileExtensions SelectedVideoFileExtension
        {
            get { return selectedVideoFileExtension; }
            set
            {
                selectedVideoFileExtension = value;
                NotifyPropertyChanged("SelectedVideoFileExtension");
            }
        }

        /// <summary>
        /// The three typed names are written by the validation indexer, not by user input: set to
        /// the parsed name when it passes, and null when parsing or opening throws.
        /// </summary>
        private IFeatureClassName platformFCName;
        public IFeatureClassName PlatformFCName
        {
            get { return platformFCName; }
            set
            {
                platformFCName = value;
                NotifyPropertyChanged("PlatformFCName");
            }
        }

        private IFeatureClassName frameCenterFCName;
        public IFeatureClassName FrameCenterFCName
        {
            get { return frameCenterFCName; }
            set
            {
                frameCenterFCName = value;
                NotifyPropertyChanged("FrameCenterFCName");
            }
        }

        private IFeatureClassName frameOutlineFCName;
        public IFeatureClassName FrameOutlineFCName
        {
            get { return frameOutlineFCName; }
            set
            {
                frameOutlineFCName = value;
                NotifyPropertyChanged("FrameOutlineFCName");
            }
        }


        private string metadataRecordingFilePath;
        public string MetadataRecordingFilePath
        {
            get { return metadataRecordingFilePath; }
            set
            {
                metadataRecordingFilePath = value;
                NotifyPropertyChanged(MetadataRecordingFilePathPropertyName);
            }
        }

        /// <summary>
        /// Raw path text entered by the user; validating it under PlatformFCNameStringPropertyName
        /// is what fills PlatformFCName.
        /// </summary>
        private string platformFCNamestring;
        public string PlatformFCNameString
        {
            get { return platformFCNamestring; }
            set
            {
                platformFCNamestring = value;
                NotifyPropertyChanged(PlatformFCNameStringPropertyName);
            }
        }

        private string frameCenterFCNameString;
        public string FrameCenterFCNameString
        {
            get { return frameCenterFCNameString; }
            set
            {
                frameCenterFCNameString = value;
                NotifyPropertyChanged(frameCenterFCNameStringPropertyName);
            }
        }

        private string frameOutlineFCNameString;
        public string FrameOutlineFCNameString
        {
            get { return frameOutlineFCNameString; }
            set
            {
                frameOutlineFCNameString = value;
                NotifyPropertyChanged(frameOutlineFCNameStringPropertyName);
            }
        }

        #endregion

        /// <summary>
        /// Checks a dataset name against the target workspace's rules, returning false with the
        /// first failing rule's text in message; message stays null on success. The order is
        /// workspace, length, first character, spaces, then reserved prefixes.
        /// </summary>
        private bool IsNameAndWorkspaceValid(IDatasetName datasetName, out string message)
        {
            message = null;
            // Name restrictions for feature classes are defined by the type of DBMS.
            int maxNameLength;
            esriConnectionDBMS dbms;

            // The workspace check must run first because it supplies the dbms and maxNameLength
            // that the length test uses.
            bool isWorkspaceValid = GeneralArcObjectsFunctions.IsWorkspaceValid(datasetName.WorkspaceName, out dbms, out maxNameLength);
            if (!isWorkspaceValid)
            {
                message = "The current workspace is not valid";
                return false;
            }

            // Both branches reject the same lengths, and the Oracle branch only adds the SQL-92
            // note. Example: with maxNameLength 30, a 31-character name fails and a 30-character
            // name passes.
            if (datasetName.Name.Length > maxNameLength && dbms == esriConnectionDBMS.esriDBMS_Oracle)
            {
                message = "Feature class names must be " + maxNameLength + " characters or less (ORACLE SQL-92)";
                return false;
            }
            else if (datasetName.Name.Length > maxNameLength)
            {
                message = "Feature class names must be " + maxNameLength + " characters or less";
                return false;
            }


            // The first character of the name must be an alphabetic character (i.e., A-Z or a-z).
            char firstChar = datasetName.Name.FirstOrDefault();
            // For an empty name FirstOrDefault yields '\0', which is not a letter, so an empty
            // name is rejected here rather than by the length test.
            if (!Char.IsLetter(firstChar))
            {
                message = "Feature class names must begin with a letter, not a number or special character," + Environment.NewLine + "such as an asterisk (*) or percent sign (%)";
                return false;
            }

            // Cannot contain any spaces
            if (datasetName.Name.Contains(" "))
            {
                message = "Feature class names cannot contain spaces";
                return false;
            }


            // Cannot have names with the following prefixes: gdb_, sde_, delta_
            if (datasetName.Name.StartsWith("gdb_") ||
                datasetName.Name.StartsWith("sde_") ||
                datasetName.Name.StartsWith("delta_"))
            {
                // StartsWith is case-sensitive here, so only the lowercase prefixes are rejected;
                // "GDB_pts" gets through.
                message = "Feature class names with the following prefixes are not supported: gdb_, sde_, delta_";
                return false;
            }
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #region IDataErrorInfo Members

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// Called by data binding with a property name. Returns null when that property is valid or
        /// is not one of the four checked here; otherwise it returns the message to show.
        /// </summary>
        string IDataErrorInfo.this[string columnName]
        {
            get
            {
                string errorMessage = null;
                // The three feature class branches share one flow: build a name from the path,
                // check name and workspace, then try to open it. An existing class must have the
                // required geometry, and a name that does not open is accepted as a class to be
                // created.
                if (columnName == PlatformFCNameStringPropertyName)
                {
                    try
                    {
                        IFeatureClassName createdFName = GeneralArcObjectsFunctions.CreateFeatureClassNameFromPath(PlatformFCNameString);
                        if (IsNameAndWorkspaceValid((IDatasetName)createdFName, out errorMessage))
                        {
                            IFeatureClass fc;
                            // TryOpen tells whether the feature class already exists, and fc is
                            // read only when it does.
                            if (((IName)createdFName).TryOpen(out fc))
                            {
                                //Validate the feature type - it must be esriGeometryPoint = 1
                                if (fc.ShapeType != esriGeometryType.esriGeometryPoint)
                                {
                                    // Returning here leaves PlatformFCName holding whatever value
                                    // it had before.
                                    return "The feature class is invalid. Enter a name for a new feature class or " + Environment.NewLine + "select an existing feature class with point geometry.";
                                }
                                PlatformFCName = createdFName;
                            }
                            else 
                            {
                                // The class could not be opened, so the name is kept as a new
                                // feature class.
                                PlatformFCName = createdFName;
                            }
                        }
                        else
                        {
                            // errorMessage was filled by IsNameAndWorkspaceValid.
                            return errorMessage;
                        }

                    }
                    catch (Exception e)
                    {
                        // Any exception from building the name, checking the workspace or opening
                        // the class ends here. The message is returned at the end, and the typed
                        // name is cleared so the old target does not stay in place.
                        errorMessage = "Path is invalid";
                        log.Error(e.Message, e);
                        PlatformFCName = null;
                    }
                }
                else if (columnName == frameCenterFCNameStringPropertyName)
                {
                    try
                    {
                        // Same flow as the platform branch, also requiring point geometry for an
                        // existing class.
                        IFeatureClassName createdFName = GeneralArcObjectsFunctions.CreateFeatureClassNameFromPath(FrameCenterFCNameString);
                        if (IsNameAndWorkspaceValid((IDatasetName)createdFName, out errorMessage))
                        {
                            IFeatureClass fc;

                            if (((IName)createdFName).TryOpen(out fc))
                            {
                                //Validate the feature type - it must be esriGeometryPoint = 1
                                if (fc.ShapeType != esriGeometryType.esriGeometryPoint)
                                {
                                    return "The feature class is invalid. Enter a name for a new feature class or " + Environment.NewLine + "select an existing feature class with point geometry.";
                                }
                                FrameCenterFCName = createdFName;
                            }
                            else
                            {
                                FrameCenterFCName = createdFName;
                            }
                        }
                        else
                        {
                            return errorMessage;
                        }

                    }
                    catch (Exception e)
                    {
                        errorMessage = "Path is invalid";
                        log.Error(e.Message, e);
                        FrameCenterFCName = null;
                    }
                }
                else if (columnName == frameOutlineFCNameStringPropertyName)
                {
                    try
                    {
                        // Same flow, but an existing class must have polygon geometry.
                        IFeatureClassName createdFName = GeneralArcObjectsFunctions.CreateFeatureClassNameFromPath(FrameOutlineFCNameString);
                        if (IsNameAndWorkspaceValid((IDatasetName)createdFName, out errorMessage))
                        {
                            IFeatureClass fc;
                            if (((IName)createdFName).TryOpen(out fc))
                            {
                                //Validate the feature type - it must be esriGeometryPolygon = 4
                                if (fc.ShapeType != esriGeometryType.esriGeometryPolygon)
                                {
                                    // An existing point or line feature class, for example, gets
                                    // this message.
                                    return "The feature class is invalid. Enter a name for a new feature class or " + Environment.NewLine + "select an existing feature class with polygon geometry.";
                                }
                                FrameOutlineFCName = createdFName;
                            }
                            else
                            {
                                FrameOutlineFCName = createdFName;
                            }
                        }
                        else
                        {
                            return errorMessage;
                        }
                    }
                    catch (Exception e)
                    {
                        errorMessage = "Path is invalid";
                        log.Error(e.Message, e);
                        FrameOutlineFCName = null;
                    }
                }
                else if (columnName == MetadataRecordingFilePathPropertyName)
                {
                    //Validate the file to save the metadata
                    try
                    {
                        // A null or empty path ends with the same message, either through the
                        // checks below or through the catch.
                        string directoryPath = Path.GetDirectoryName(MetadataRecordingFilePath);
                        string filename = Path.GetFileName(MetadataRecordingFilePath);
                        // All three must hold: an existing directory, a file name accepted by
                        // IsValidFileName, and an extension exactly equal to ".csv". The
                        // comparison is case-sensitive, so "meta.CSV" fails, while
                        // "C:\out\meta.csv" passes when C:\out exists.
                        if (!Directory.Exists(directoryPath) || !GeneralFunctions.IsValidFileName(filename, false) || Path.GetExtension(filename) != ".csv")
                        {
                            errorMessage = "This directory and filename are not valid.";
                        }
                    }
                    catch (Exception e)
                    {
                        // Path methods can throw on malformed paths; the same message is shown and
                        // the exception is logged.
                        errorMessage = "This directory and filename are not valid.";
                        log.Error(e.Message, e);
                    }


                }

                // Null means no error, including for every property this indexer does not check.
                return errorMessage;
            }
        }

        #endregion

    }
}
