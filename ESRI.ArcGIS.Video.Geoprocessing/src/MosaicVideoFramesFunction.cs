/*
 * Builds a geoprocessing tool that turns a folder of video frame images (NITF or TIFF) and their
 * per-frame CSV metadata into a new mosaic dataset in a geodatabase. The geoprocessing framework
 * reads ParameterInfo to get the five parameters and calls Validate while the user edits them;
 * Validate in turn runs UpdateParameters and UpdateMessages. The framework then calls Execute.
 * Execute checks the output workspace and creates a mosaic dataset in WGS84 geographic
 * coordinates. It reads each frame's CSV into a record, georeferences frames from their corner
 * points, adds the folder's rasters, builds footprints, boundaries and optional overviews, and
 * writes the metadata into catalog fields matched by image name. _parameters and _messages carry
 * state from the validation calls into Execute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geoprocessing;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.DataSourcesFile;
using ESRI.ArcGIS.DataSourcesRaster;
using System.Reflection;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions;
using Microsoft.VisualBasic.FileIO;
using ESRI.ArcGIS.Video.CommonGeoprocessing;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    /// <summary>
    /// Geoprocessing function published under the tool name in _toolName; IsLicensed makes it
    /// available only when a product and the Image extension are licensed.
    /// </summary>
    public class MosaicVideoFramesFunction : IGPFunction2
    {
        #region Class Variables
        /// <summary>
        /// Label returned by DisplayName and shown to the user for the tool.
        /// </summary>
        private string _displayName = "Mosaic Video Frames";
        /// <summary>
        /// Parameter array stored by Validate, UpdateParameters and UpdateMessages. Execute reads
        /// the output workspace and the derived mosaic dataset path from this array, so it holds
        /// whatever the last validation stored.
        /// </summary>
        private IArray _parameters;
        /// <summary>
        /// Message sink captured at the start of Execute; ParameterInfo and UpdateParameters report
        /// exceptions through it, and ParameterInfo reports only when it has been set.
        /// </summary>
        private IGPMessages _messages;
        /// <summary>
        /// Created once in the constructor; used to unpack parameter values and to run the
        /// framework's built-in validation.
        /// </summary>
        private IGPUtilities _gpUtilities;
        /// <summary>
        /// Tool name returned by Name and used by FullName to look the function name up in the
        /// factory.
        /// </summary>
        private string _toolName = "MosaicVideoFrames";
        /// <summary>
        /// Metadata XML file name, resolved by MetadataFile to a path in the assembly's folder.
        /// </summary>
        private string _metadatafile = "MosaicVideoFrames.xml";
        /// <summary>
        /// Product code chosen by IsLicensed and then checked for the Image extension.
        /// </summary>
        private esriLicenseProductCode _esriProdCode;

        /// <summary>
        /// Positions in the parameter array. They must match the order in which ParameterInfo adds
        /// parameters, because every get_Element call relies on them.
        /// </summary>
        const int inputImageDirectoryParameterIndex = 0;
        const int outputMosaicDatasetWorkspaceParameterIndex = 1;
        const int outputImageTypeParameterIndex = 2;
        const int buildOverviewsIntervalParameterIndex = 3;
        const int outputMosaicDatasetParameterIndex = 4;

        /// <summary>
        /// Upper bound on the characters kept from the input folder name when UpdateParameters
        /// derives the default mosaic dataset name. Truncation happens before spaces and
        /// punctuation are removed, so the final name can be shorter than this.
        /// </summary>
        const int _maxFilenameLength = 145;

        /// <summary>
        /// Catalog field names that Execute adds to the mosaic dataset when they are missing and
        /// fills from the CSV metadata.
        /// </summary>
        const string _elapsedTimeFieldName = "Elapsed_Video_Time";
        const string _imageName = "Image_Name";
        const string _sensorLatitudeFieldName = "Sensor_Latitude";
        const string _sensorLongitudeFieldName = "Sensor_Longitude";
        const string _sensorAltitudeFieldName = "Sensor_Altitude";
        /// <summary>
        /// Unix_Time_Stamp is a text field holding a readable time stamp, while the Esri variant is
        /// a date field; both are filled from the same parsed value.
        /// </summary>
        const string _precisionTimeStampFieldName = "Unix_Time_Stamp";
        const string _precisionTimeStampEsriFieldName = "Unix_Time_Stamp_Esri";
        const string _sourceFieldName = "Video_Source";

        /// <summary>
        /// Holds one record per image that had a matching CSV. The list is rebuilt at the start of
        /// every Execute run and searched by image name when catalog attributes are written.
        /// </summary>
        List<MosaicDatasetVideoAttributes> _mosaicDatasetVideoAttributes;

        /// <summary>
        /// Raster type passed to AddDataToMosaicDataset; Execute sets it to the default type when
        /// the output type is NITF or TIFF.
        /// </summary>
        private string _rasterTypeName;        
        private const string _defaultRasterType = "Raster Dataset";
        /// <summary>
        /// COM ProgID used to create the file-based raster workspace factory that opens each frame
        /// from its own folder.
        /// </summary>
        private const string _progIdRasterWorkspaceFactory = "esriDataSourcesRaster.RasterWorkspaceFactory";
        #endregion

        #region Constructor
        public MosaicVideoFramesFunction()
        {
            // Validate and Execute both depend on this utility object, so it is created before any
            // framework call.
            _gpUtilities = new GPUtilitiesClass();
        }
        #endregion

        #region IGPFunction2 Members

        /// <summary>
        /// Internal tool name, distinct from the display label.
        /// </summary>
        public string Name
        {
            get
            {
                return _toolName;
            }
        }

        public string DisplayName
        {
            get
            {
                return _displayName;
            }
        }

        /// <summary>
        /// Builds a fresh parameter array on every read, so values set on a returned array are not
        /// kept here; Validate caches one copy in _parameters the first time it finds none.
        /// </summary>
        public IArray ParameterInfo
        {
            get
            {
                try
                {



                    IArray parameters = new ArrayClass();
                    IGPParameterEdit3 parameter = null;

                    //0. input_image_directory
                    parameter = new GPParameterClass();
                    // Required input folder that holds the frame images and their CSV files with
                    // the same base names.
                    parameter.DataType = new DEFolderTypeClass(); ;
                    parameter.Value = new DEFolderClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                    parameter.DisplayName = "Input Video Frames and Metadata Directory";
                    parameter.Name = "input_image_directory";
                    parameters.Add(parameter);

                    //1. output_mosaic_dataset_workspace
                    parameter = null;
                    parameter = new GPParameterClass();
                    // Required target workspace; Execute accepts only local or remote geodatabases
                    // and refuses folders.
                    parameter.DataType = new DEWorkspaceTypeClass();
                    parameter.Value = new DEWorkspaceClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeRequired;
                    parameter.DisplayName = "Output Location";
                    parameter.Name = "output_mosaic_dataset_workspace";
                    parameters.Add(parameter);


                    //2. output_image_type
                    parameter = null;
                    parameter = new GPParameterClass();
                    parameter.DataType = new GPStringTypeClass();
                    parameter.Value = new GPStringClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.ParameterType =  esriGPParameterType.esriGPParameterTypeRequired;
                    parameter.DisplayName = "Output Image Type";
                    parameter.Name = "output_image_type";
                    // The coded domain limits the value to NITF or TIFF, which Execute maps to the
                    // extension of the saved frames.
                    IGPCodedValueDomain outputImageType = new GPCodedValueDomainClass();
                    outputImageType.AddStringCode("NITF","NITF");
                    outputImageType.AddStringCode("TIFF","TIFF");
                    parameter.Domain = (IGPDomain)outputImageType;
                    parameters.Add(parameter);

                    //3. build_overviews
                    parameter = new GPParameterClass();
                    // Optional flag; Execute reads its text with Boolean.TryParse, so an empty
                    // value means no overviews.
                    parameter.DataType = new GPBooleanTypeClass();
                    parameter.Value = new GPBooleanClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionInput;
                    parameter.DisplayName = "Build Overviews";
                    parameter.Name = "build_overviews";
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeOptional;
                    parameters.Add(parameter);

                    //4. output_mosaic_dataset
                    parameter = null;
                    parameter = new GPParameterClass();
                    // Derived output holding the full path of the mosaic dataset; UpdateParameters
                    // proposes it, and Execute rewrites it when the proposed name is already
                    // taken.
                    parameter.DataType = new GPMosaicLayerTypeClass();
                    parameter.Value = new GPMosaicLayerClass();
                    parameter.Direction = esriGPParameterDirection.esriGPParameterDirectionOutput;
                    parameter.DisplayName = "Mosaic Dataset";
                    parameter.Name = "mosaic_dataset";
                    parameter.ParameterType = esriGPParameterType.esriGPParameterTypeDerived;
                    parameters.Add(parameter);

                    return parameters;
                }
                catch (Exception ex)
                {
                    // Either way the caller gets null instead of a parameter array.
                    if(_messages != null)
                    {
                        _messages.AddError(1, "ParameterInfo(): " + ex.Message);
                    }
                    return null;
                }
            }
        }

        /// <summary>
        /// Called by the framework whenever the user edits parameter values, and returns the
        /// messages shown next to the parameters.
        /// </summary>
        public IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr)
        {
            // The first call seeds _parameters with parameter definitions so InternalValidate has
            // something to compare the values against.
            if (_parameters == null)
            {
                _parameters = ParameterInfo;
            }
            // Dependent values such as the output mosaic path are derived before validation, so
            // the checks see the proposed name.
            if (updateValues)
            {
                UpdateParameters(paramvalues, envMgr);
            }

            //explicit validations
            IGPMessages validateMessages = _gpUtilities.InternalValidate(_parameters, paramvalues, updateValues, true, envMgr);
            
            // Framework validation runs first; UpdateMessages skips its own handling when those
            // messages already carry an error.
            UpdateMessages(paramvalues, envMgr, validateMessages);


            return validateMessages;
        }

        /// <summary>
        /// Proposes the derived output path from the input folder name and the output location.
        /// Example: input "C:\frames\Run 7-A.v2" with location "C:\out\video.gdb" gives the name
        /// "Run 7-A", because ".v2" is dropped as an extension. Cleaning turns it into "Run7A", so
        /// the output becomes "C:\out\video.gdb\Run7A". Nothing changes while either the folder or
        /// the location is empty.
        /// </summary>
        public void UpdateParameters(IArray paramvalues, IGPEnvironmentManager pEnvMgr)
        {
            try
            {
                // Keeps the edited values so that Execute and later validations read the same
                // array.
                _parameters = paramvalues;
                IGPValue pInputImageDirectory = _gpUtilities.UnpackGPValue((IGPParameter)_parameters.get_Element(inputImageDirectoryParameterIndex));

                IGPValue outputMosaicDataset = _gpUtilities.UnpackGPValue((IGPParameter)paramvalues.get_Element(outputMosaicDatasetParameterIndex));

                IGPValue outputLocation = _gpUtilities.UnpackGPValue((IGPParameter)paramvalues.get_Element(outputMosaicDatasetWorkspaceParameterIndex));

                //validate input directory value is not null; if not then attempt to update output mosaic dataset name
                if (!String.IsNullOrEmpty(pInputImageDirectory.GetAsText()) && pInputImageDirectory.GetAsText().Length > 0 &&
                    !String.IsNullOrEmpty(outputLocation.GetAsText()))
                {
                    // GetFileNameWithoutExtension treats the last folder segment like a file name,
                    // so any dotted suffix in it is dropped.
                    string directoryName = Path.GetFileNameWithoutExtension(pInputImageDirectory.GetAsText());
                    //truncate directory name to the maximum file name length
                    if (directoryName.Length > _maxFilenameLength)
                    {
                        directoryName = directoryName.Substring(0, _maxFilenameLength);
                    }
                    // Removes spaces, hyphens, slashes, dots and colons; all other characters pass
                    // through unchanged.
                    string outputMosaicDatasetValue = directoryName.Replace(" ", "").Replace("-", "").Replace("/", "").Replace(".", "").Replace(":", "");
                    // Joins location and name with a backslash; the result becomes the derived
                    // mosaic dataset value shown to the user.
                    outputMosaicDataset.SetAsText(String.Concat(outputLocation.GetAsText(), "\\", outputMosaicDatasetValue));
                }
            }
            catch (Exception ex)
            {
                _messages.AddError(1, String.Concat("UpdateParameters() ", ex.Message));
            }
        }

        /// <summary>
        /// Stores the values only when the framework's messages hold no error; after an error,
        /// _parameters keeps its earlier value.
        /// </summary>
        public void UpdateMessages(IArray paramvalues, IGPEnvironmentManager pEnvMgr, IGPMessages Messages)
        {
            // The message collection is cast to a single message so its overall error state can be
            // tested.
            IGPMessage gpMessage = (IGPMessage)Messages;

            //explicit validation
            if (gpMessage.IsError())
            {
                return;
            }

            _parameters = paramvalues;
        }

        #region -- Execute --
        /// <summary>
        /// Runs the tool. A failed input check adds an informational message and returns.
        /// Exceptions from any step are caught at the end and reported as an error prefixed
        /// "Execute(): ". Every step after frame collection runs only while trackcancel.Continue()
        /// is true.
        /// </summary>
        public void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message)
        {
            if(message != null)
            {
                // Stored so that ParameterInfo and UpdateParameters can report errors through the
                // same sink during this run.
                _messages = message;
            }

            // The tool version is logged before any checks.
            message.AddMessage(VideoGeprocessingGlobal.VersionMessage);

            try
            {

                IGPValue inputImageDirectoryValue = _gpUtilities.UnpackGPValue((IGPParameter)paramvalues.get_Element(inputImageDirectoryParameterIndex));
                string inputDirectoryName = inputImageDirectoryValue.GetAsText();

                // A missing or nonexistent folder ends the run with an informational message, not
                // an error.
                if (String.IsNullOrEmpty(inputDirectoryName) || inputDirectoryName.Length == 0 || !Directory.Exists(inputDirectoryName))
                {
                    message.AddMessage("The image folder is invalid.  The operation has been cancelled.");
                    return;

                }

                DirectoryInfo inputDirectory = new DirectoryInfo(inputDirectoryName);

                // get a pointer to our output workspace
                IWorkspace outputWorkspace = null;
                // get the repository reference out of the GP value
                IGPValue gpValueOutputWorkspace = _gpUtilities.UnpackGPValue(
                _parameters.get_Element(outputMosaicDatasetWorkspaceParameterIndex));

                // The output location must be a workspace data element; any other value fails the
                // cast below.
                IDEWorkspace3 targetWorkspace;
                // get our main workspace for the geoprocesing results
                try
                {
                       targetWorkspace = (IDEWorkspace3)(gpValueOutputWorkspace);
                }
                catch (Exception)
                {
                       message.AddError(0, "Invalid type: the 'Output Location' property must be a file geodatabase or an enterprise geodatabase.");

                       // Rethrown so the outer catch also records the exception text and the run
                       // stops.
                       throw;
                }
                // first check if the workspace is valid or not
                Type factoryType = Type.GetTypeFromProgID(targetWorkspace.WorkspaceFactoryProgID);
                // A workspace factory is created from the element's ProgID so the path can be
                // tested and opened with the matching driver.
                IWorkspaceFactory workspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(factoryType);
                if (!workspaceFactory.IsWorkspace(gpValueOutputWorkspace.GetAsText()))
                {
                   message.AddMessage("The output workspace is invalid. The operation has been cancelled.");
                   return;
                }

                // file system workspaces are not supported as output
                if (workspaceFactory.WorkspaceType == esriWorkspaceType.esriFileSystemWorkspace)
                {
                    // Plain folders are refused before any open attempt.
                    message.AddMessage("Output file system workspaces are not supported. The operation has been cancelled.");
                    return;
                }

                // Local geodatabases open from their path and remote ones from the element's
                // connection properties. Any other workspace type leaves outputWorkspace null, and
                // the check below refuses it.
                if (workspaceFactory.WorkspaceType == esriWorkspaceType.esriLocalDatabaseWorkspace)
                {
                    // ContainsWorkspace confirms the path names a workspace this factory can open
                    // before OpenFromFile is called.
                    FileNamesClass fileNames = new FileNamesClass();
                    fileNames.Add(gpValueOutputWorkspace.GetAsText());
                    if (workspaceFactory.ContainsWorkspace(gpValueOutputWorkspace.GetAsText(), fileNames))
                    {
                        Type workspaceType = Type.GetTypeFromProgID(targetWorkspace.WorkspaceFactoryProgID);
                        IWorkspaceFactory fileGDBWorkspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(workspaceType);
                        outputWorkspace = fileGDBWorkspaceFactory.OpenFromFile(
                            gpValueOutputWorkspace.GetAsText(), 0);
                    }
                }
                else if (workspaceFactory.WorkspaceType == esriWorkspaceType.esriRemoteDatabaseWorkspace)
                {
                    FileNamesClass fileNames = new FileNamesClass();
                    fileNames.Add(gpValueOutputWorkspace.GetAsText());

                    if (workspaceFactory.ContainsWorkspace(gpValueOutputWorkspace.GetAsText(), fileNames))
                    {
                        Type workspaceType = Type.GetTypeFromProgID(targetWorkspace.WorkspaceFactoryProgID);
                        IWorkspaceFactory pSDEWorkspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(workspaceType);
                        // Remote workspaces are opened from the stored connection properties
                        // rather than from the path text.
                        outputWorkspace = pSDEWorkspaceFactory.Open(targetWorkspace.ConnectionProperties, 0);
                    }
                }

                // Refuses both a workspace that never opened and one that no longer exists.
                if (outputWorkspace == null || outputWorkspace.Exists() == false)
                {
                    message.AddMessage("The output workspace is invalid.  The operation has been cancelled.");
                    return;
                }



                IGPValue outputImageType = _gpUtilities.UnpackGPValue((IGPParameter)paramvalues.get_Element(outputImageTypeParameterIndex));
                string outputImageTypeValue = outputImageType.GetAsText();
                // If the text matches none of the cases, the type stays TIFF and the raster type
                // name stays unset; fileExtension is reset from saveAsEnum below.
                ImageExtension saveAsEnum = ImageExtension.tif;
                string fileExtension = String.Concat(".", ImageExtension.ntf);
                // Accepts either the domain codes or the short extensions, without regard to case.
                switch (outputImageTypeValue.ToUpper())
	            {
                    case "NTF":
                    case "NITF":
                        _rasterTypeName = _defaultRasterType;
                        saveAsEnum = ImageExtension.ntf;
                        break;
                    case "TIF":
                    case "TIFF":
                        _rasterTypeName = _defaultRasterType;
                        saveAsEnum = ImageExtension.tif;
                        break;
                    default:
                        break;
	            }
                // fileExtension ends up as ".ntf" or ".tif", the enum member name with a leading
                // dot, and decides whether a frame needs a TIFF copy.
                if (saveAsEnum == ImageExtension.ntf)
                {
                    fileExtension = String.Concat(".", ImageExtension.ntf);
                }
                else if (saveAsEnum == ImageExtension.tif)
                {
                    fileExtension = String.Concat(".", ImageExtension.tif);
                }
                

                // The parameter is optional; empty or unparsable text leaves buildOv false.
                IGPValue buildOverview = _gpUtilities.UnpackGPValue((IGPParameter)paramvalues.get_Element(buildOverviewsIntervalParameterIndex));
                bool buildOv = false;
                Boolean.TryParse(buildOverview.GetAsText(), out buildOv);

                IGPValue outputMosaicDataset = _gpUtilities.UnpackGPValue((IGPParameter)_parameters.get_Element(outputMosaicDatasetParameterIndex));

                // Only the last segment of the derived path is used as the dataset name; the
                // workspace comes from outputWorkspace, not from this text.
                string mosaicDatasetName = Path.GetFileNameWithoutExtension(outputMosaicDataset.GetAsText());
                IMosaicDataset targetMosaicDataset = GeneralArcObjectsFunctions.OpenMosaicDataset(mosaicDatasetName, outputWorkspace);

                // A null result means no dataset with that name exists yet, so a new one is
                // created in WGS84 geographic coordinates.
                if (targetMosaicDataset == null)
                {
                    //set target coord system to geographic/WGS84
                    ISpatialReference protoTypeSpatialRef = GeneralArcObjectsFunctions.GetWGSGeographicCoordinateSystem();
                    targetMosaicDataset = GeneralArcObjectsFunctions.CreateMosaicDataset(mosaicDatasetName, protoTypeSpatialRef, outputWorkspace, message);
                }
                else  //the mosaic dataset already exists
                {
                    // The tool never appends to an existing dataset. A name clash leads to a new
                    // uniquely named dataset, and the derived output parameter is updated to the
                    // new name.
                    mosaicDatasetName = GeneralArcObjectsFunctions.CreateUniqueMosaicDatasetName(mosaicDatasetName, outputWorkspace);
                    ISpatialReference protoTypeSpatialRef = GeneralArcObjectsFunctions.GetWGSGeographicCoordinateSystem();
                    targetMosaicDataset = GeneralArcObjectsFunctions.CreateMosaicDataset(mosaicDatasetName, protoTypeSpatialRef, outputWorkspace, message);
                    // Rewrites the derived output so the tool reports the dataset it actually
                    // created.
                    outputMosaicDataset.SetAsText(String.Concat(gpValueOutputWorkspace.GetAsText(), "\\", mosaicDatasetName));
                }

                // Creation can fail in either branch; the run stops before any frame is read.
                if (targetMosaicDataset == null)
                {
                    message.AddMessage("Could not create mosaic dataset. Check input parameters.");
                    return;
                }

                message.AddMessage(String.Concat("Mosaic dataset created successfully: ", mosaicDatasetName));

                message.AddMessage("Mosaicking video frames...");
            
                // Deferred query over the folder's top-level files whose names end in "ntf" or
                // "tif", tested without the dot and in any case. It is enumerated once by Count
                // and again by the loop.
                var imageFilter = from file in inputDirectory.EnumerateFiles()
                                    where file.Name.EndsWith(ImageExtension.ntf.ToString(), StringComparison.InvariantCultureIgnoreCase) ||
                                    file.Name.EndsWith(ImageExtension.tif.ToString(), StringComparison.InvariantCultureIgnoreCase)
                                    select file;

                // The Escape key cancels the run; mouse clicks do not.
                trackcancel.CancelOnKeyPress = true;
                trackcancel.CancelOnClick = false;
                // The cancel tracker doubles as the progressor. Its range is one step per image
                // file, whether or not that file has a CSV.
                IStepProgressor stepProgressor = (IStepProgressor)trackcancel;
                stepProgressor.MinRange = 0;
                stepProgressor.MaxRange = imageFilter.Count<FileInfo>();
                stepProgressor.Position = 0;
                stepProgressor.StepValue = 1;

                // Exits early if the user cancelled before any frame was read.
                if (!trackcancel.Continue())
                {
                    message.AddMessage("Mosaic Video Frames has been cancelled.");
                    return;
                }

                // The five control points are allocated once for the whole run and are overwritten
                // only when corners parse. A frame whose corners do not parse gets no transform.
                WKSPointZ[] controlPoints = new WKSPointZ[5];

                // Clears records from any earlier run of this instance.
                _mosaicDatasetVideoAttributes = new List<MosaicDatasetVideoAttributes>();
                
                stepProgressor.Show();		
                
                //BEGIN:  loop through image file directory
                foreach (var file in imageFilter)
                {
                    // Advances the bar before any work is done, so images without a CSV still
                    // count as a step.
                    stepProgressor.Step();

                    //get csv info file that should match file name for currently enumerated image file
                    FileInfo csvFile = inputDirectory.GetFile(String.Concat(Path.GetFileNameWithoutExtension(file.Name), ".csv"));

                    //collect data about the image for raster dataset properties
                    if (csvFile.Exists)
                    {
                        // An image without a CSV gets no record, and so receives no catalog
                        // metadata later.
                        MosaicDatasetVideoAttributes mdVideoAttributes = new MosaicDatasetVideoAttributes("");

                        // Disposing the parser at the end of the block closes the CSV file.
                        using (TextFieldParser parser = new TextFieldParser(csvFile.FullName))
                        {
                            parser.TextFieldType = FieldType.Delimited;
                            // csv separator
                            parser.SetDelimiters(",");
                            // The first row is the header. Columns are found by their header text,
                            // so their order in the CSV does not matter.
                            string[] headers = parser.ReadFields();
                            // Set once any row has corners that parse; it decides whether the
                            // raster gets a transform.
                            bool frameHasCorners = false;

                            // Every data row overwrites the record's fields that parse. Each value
                            // kept comes from the last row in which it parsed, and a row that
                            // fails to parse leaves earlier values in place.
                            while (!parser.EndOfData)
                            {
                                /*
                                 *    Once you are finished setting up your metadata csv file, place a dummy line of commas at the end of the file 
	                                 *    before you use it to create your mosaic dataset.  Standard csv anomoly that typically shows up in the read only once.  
	                                 *    If you add a line of empty commas, then the array will correctly pull all the rows.
                                */
                                var fields = parser.ReadFields();
                                // Each lookup needs the exact header text; Array.IndexOf returns
                                // -1 when the header is absent.
                                int index = -1;

                                //elapsed video time

                                index = System.Array.IndexOf(headers, "Elapsed Video Time");
                                TimeSpan elapsedTime;
                                // On a failed parse TryParse returns false and the previous
                                // elapsed time is kept.
                                if (TimeSpan.TryParse(fields[index], out elapsedTime))
                                {
                                    mdVideoAttributes.ElapsedTime = elapsedTime;
                                }

                                //formatted source uri
                                index = System.Array.IndexOf(headers, "Video Source");

                                // The source is copied without parsing whenever the field is
                                // non-null, so an empty value in a later row replaces an earlier
                                // one; an empty source is never written to the catalog.
                                if (fields[index] != null)
                                {
                                    mdVideoAttributes.FormattedSourceUri = fields[index];
                                }

                                //precision time stamp
                                DateTime dt;
                                // DateTime.TryParse uses the current culture's date formats.
                                index = System.Array.IndexOf(headers, "Precision Time Stamp");
                                if (DateTime.TryParse(fields[index], out dt))
                                {
                                    mdVideoAttributes.PrecisionTimeStamp = dt;
                                }

                                //sensor altitude
                                double altitude;
                                index = System.Array.IndexOf(headers, "Sensor Altitude");
                                if (double.TryParse(fields[index], out altitude))
                                {
                                    mdVideoAttributes.SensorAltitude = altitude;
                                }

                                //sensor latitude
                                double sensorLatitude;
                                index = System.Array.IndexOf(headers, "Sensor Latitude");
                                if (double.TryParse(fields[index], out sensorLatitude))
                                {
                                    mdVideoAttributes.SensorLatitude = sensorLatitude;
                                }

                                //sensor longitude
                                double sensorLongitude;
                                index = System.Array.IndexOf(headers, "Sensor Longitude");
                                if (double.TryParse(fields[index], out sensorLongitude))
                                {
                                    mdVideoAttributes.SensorLongitude = sensorLongitude;
                                }


                                //corner coordinates!
                                bool parsingCorners = false;


                                // determine if the Raster Dataset has control points.
                                // For image frames that don't have corner coordinates defined, empty features in the Mosaic Dataset will be created. 
                                double lat1;
                                double long1;
                                double lat2;
                                double long2;
                                double lat3;
                                double long3;
                                double lat4;
                                double long4;
                                // All eight corner values must parse. One failure leaves the
                                // control points and frameHasCorners as earlier rows left them.
                                index = System.Array.IndexOf(headers, "Offset Corner Latitude Point 1");
                                parsingCorners = double.TryParse(fields[index], out lat1);
                                index = System.Array.IndexOf(headers, "Offset Corner Longitude Point 1");
                                parsingCorners &= double.TryParse(fields[index], out long1);

                                index = System.Array.IndexOf(headers, "Offset Corner Latitude Point 2");
                                parsingCorners &= double.TryParse(fields[index], out lat2);
                                index = System.Array.IndexOf(headers, "Offset Corner Longitude Point 2");
                                parsingCorners &= double.TryParse(fields[index], out long2);

                                index = System.Array.IndexOf(headers, "Offset Corner Latitude Point 3");
                                parsingCorners &= double.TryParse(fields[index], out lat3);
                                index = System.Array.IndexOf(headers, "Offset Corner Longitude Point 3");
                                parsingCorners &= double.TryParse(fields[index], out long3);

                                index = System.Array.IndexOf(headers, "Offset Corner Latitude Point 4");
                                parsingCorners &= double.TryParse(fields[index], out lat4);
                                index = System.Array.IndexOf(headers, "Offset Corner Longitude Point 4");
                                parsingCorners &= double.TryParse(fields[index], out long4);

                                if (parsingCorners)
                                {
                                    // Points are stored as X = longitude and Y = latitude, in the
                                    // order of corners 1 to 4.
                                    controlPoints[0] = new WKSPointZ() { X = long1, Y = lat1 };
                                    controlPoints[1] = new WKSPointZ() { X = long2, Y = lat2 };
                                    controlPoints[2] = new WKSPointZ() { X = long3, Y = lat3 };
                                    controlPoints[3] = new WKSPointZ() { X = long4, Y = lat4 };
                                    // The fifth point repeats corner 1 to close the ring.
                                    controlPoints[4] = new WKSPointZ() { X = long1, Y = lat1 };
                                    frameHasCorners = true;
                                }

                            }

                            string imageName = null;

                            //open the raster dataset, add the control points, then copy it when saving as TIFF
                            Type rasterFactoryType = Type.GetTypeFromProgID(_progIdRasterWorkspaceFactory);
                            // The frame is opened by file name through a raster workspace on its
                            // own folder.
                            IWorkspaceFactory rasterWorkspaceFactory = (IWorkspaceFactory)Activator.CreateInstance(rasterFactoryType);
                            IRasterWorkspace rasterWorkspace = (IRasterWorkspace)rasterWorkspaceFactory.OpenFromFile(Path.GetDirectoryName(file.FullName), 0);
                            IRasterDataset2 rasterDataset = (IRasterDataset2)rasterWorkspace.OpenRasterDataset(Path.GetFileName(file.FullName));

                            // A full raster over the dataset, used below only for its dataset's
                            // complete name as the copy source.
                            IRaster2 _raster = rasterDataset.CreateFullRaster() as IRaster2;

                            // The control points are latitude and longitude values, so the
                            // transform is declared in WGS84 geographic coordinates.
                            ISpatialReference rasterSpatialRef = GeneralArcObjectsFunctions.GetWGSGeographicCoordinateSystem();

                            if (frameHasCorners)
                            {
                                // Frames without parsed corners are left without this transform.
                                GeneralArcObjectsFunctions.AddProjectiveXFormToRasterDataset(rasterDataset, controlPoints, rasterSpatialRef);
                            }

                            imageName = file.Name;
                            // For NITF output the frame is used in place and ImageName is the bare
                            // file name. For TIFF output from a non-TIFF source it is a full path
                            // in the input folder. Later matching strips the extension, so both
                            // forms compare the same way.
                            if (saveAsEnum ==  ImageExtension.tif && !file.Extension.Equals(fileExtension, StringComparison.InvariantCultureIgnoreCase))
                            {
                                // A source that is already a .tif is used in place.
                                imageName = String.Concat(inputDirectory.FullName, "\\", Path.GetFileNameWithoutExtension(file.Name), fileExtension);
                                // Writes a TIFF copy next to the source in the input folder, under
                                // the source's base name with the ".tif" extension.
                                GeneralArcObjectsFunctions.CopyRaster(_raster.RasterDataset.CompleteName, imageName, SaveAsType.TIFF, false, true);
                            }
                            // Set only inside the using block, so every record in the list has
                            // been through this assignment.
                            mdVideoAttributes.ImageName = imageName;
                        }

                        // Records are added in folder enumeration order; the later lookup uses the
                        // first record whose base name equals the catalog Name.
                        _mosaicDatasetVideoAttributes.Add(mdVideoAttributes);

                        // Check the current state of the trackcancel.  If it is false, stop.
                        if (!trackcancel.Continue())
                        {
                            break;
                        }
                            
                    }

                    // Also checked for images without a CSV, so cancelling stops the scan either
                    // way.
                    if (!trackcancel.Continue())
                    {
                        break;
                    }

                }
                // The bar is hidden before the mosaic steps, which report progress through
                // messages instead.
                stepProgressor.Hide();

                //BEGIN:  add frames to mosaic dataset
                if (trackcancel.Continue())
                {
                    message.AddMessage("Adding images to the mosaic dataset...");
                    // The whole input folder is passed with the raster type chosen from the output
                    // type; the per-frame list is not passed.
                    GeneralArcObjectsFunctions.AddDataToMosaicDataset(inputDirectory.FullName, _rasterTypeName, targetMosaicDataset, message, trackcancel);                    
                }

                if (trackcancel.Continue())
                {
                    message.AddMessage("Building footprints...");
                    // Footprints, boundary and overviews each run only if the user has not
                    // cancelled, and in this order.
                    GeneralArcObjectsFunctions.BuildFootprintsOnMosaicDataset(targetMosaicDataset, trackcancel);
                }

                if (trackcancel.Continue())
                {
                    message.AddMessage("Building boundaries...");
                    GeneralArcObjectsFunctions.BuildBoundaryOnMosaicDataset(targetMosaicDataset, trackcancel);
                }

                if (trackcancel.Continue())
                {
                    // Overviews are built only when the optional flag parsed as true.
                    if (buildOv)
                    {
                        message.AddMessage("Building overviews. This may take some time...");
                        GeneralArcObjectsFunctions.BuildOverviewsOnMosaicDataset(targetMosaicDataset, trackcancel);
                    }
                }

                if (trackcancel.Continue())
                {
                    message.AddMessage("Adding metadata to raster catalog...");

                    // Each field is added only when FindField reports it missing with -1.
                    if (targetMosaicDataset.Catalog != null)
                    {
                        // update raster catalog schema
                        IField imageNameField;
                        IFieldEdit pImageNameFieldEdit;

                        //add sensor latitude field
                        if (targetMosaicDataset.Catalog.Fields.FindField(_sensorLatitudeFieldName) == -1)
                        {
                            imageNameField = new FieldClass();
                            pImageNameFieldEdit = (IFieldEdit)imageNameField;

                            // Sensor latitude, longitude and altitude are stored as doubles.
                            pImageNameFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                            pImageNameFieldEdit.Name_2 = _sensorLatitudeFieldName;
                            targetMosaicDataset.Catalog.AddField(pImageNameFieldEdit);
                        }

                        //add sensor longitude field
                        if (targetMosaicDataset.Catalog.Fields.FindField(_sensorLongitudeFieldName) == -1)
                        {
                            imageNameField = new FieldClass();
                            pImageNameFieldEdit = (IFieldEdit)imageNameField;

                            pImageNameFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                            pImageNameFieldEdit.Name_2 = _sensorLongitudeFieldName;
                            targetMosaicDataset.Catalog.AddField(pImageNameFieldEdit);
                        }

                        //add sensor altitude field
                        if (targetMosaicDataset.Catalog.Fields.FindField(_sensorAltitudeFieldName) == -1)
                        {
                            imageNameField = new FieldClass();
                            pImageNameFieldEdit = (IFieldEdit)imageNameField;

                            pImageNameFieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                            pImageNameFieldEdit.Name_2 = _sensorAltitudeFieldName;
                            targetMosaicDataset.Catalog.AddField(pImageNameFieldEdit);
                        }

                        //add precision time stamp esri date field
                        if (targetMosaicDataset.Catalog.Fields.FindField(_precisionTimeStampEsriFieldName) == -1)
                        {
                            imageNameField = new FieldClass();
                            pImageNameFieldEdit = (IFieldEdit)imageNameField;

                            // Date-typed copy of the precision time stamp; the string field added
                            // next keeps the millisecond text.
                            pImageNameFieldEdit.Type_2 = esriFieldType.esriFieldTypeDate;
                            pImageNameFieldEdit.Name_2 = _precisionTimeStampEsriFieldName;
                            targetMosaicDataset.Catalog.AddField(pImageNameFieldEdit);
                        }

                        //add precision time stamp field
                        if (targetMosaicDataset.Catalog.Fields.FindField(_precisionTimeStampFieldName) == -1)
                        {
                            // Elapsed time and source are stored as text, so their formatting is
                            // set by the writes below.
                            imageNameField = new FieldClass();
                            pImageNameFieldEdit = (IFieldEdit)imageNameField;

                            pImageNameFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                            pImageNameFieldEdit.Name_2 = _precisionTimeStampFieldName;
                            targetMosaicDataset.Catalog.AddField(pImageNameFieldEdit);
                        }

                        //elapsed time
                        if (targetMosaicDataset.Catalog.Fields.FindField(_elapsedTimeFieldName) == -1)
                        {
                            imageNameField = new FieldClass();
                            pImageNameFieldEdit = (IFieldEdit)imageNameField;

                            pImageNameFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                            pImageNameFieldEdit.Name_2 = _elapsedTimeFieldName;
                            targetMosaicDataset.Catalog.AddField(pImageNameFieldEdit);
                        }

                        //add source field
                        if (targetMosaicDataset.Catalog.Fields.FindField(_sourceFieldName) == -1)
                        {
                            imageNameField = new FieldClass();
                            pImageNameFieldEdit = (IFieldEdit)imageNameField;

                            pImageNameFieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                            pImageNameFieldEdit.Name_2 = _sourceFieldName;
                            targetMosaicDataset.Catalog.AddField(pImageNameFieldEdit);
                        }                        
                    }

                    // Runs one full update pass over the catalog per collected record and checks
                    // for cancellation between passes. Inside a pass each feature takes its values
                    // from the record found by name, not from attribs, so every pass writes the
                    // same values.
                    foreach (MosaicDatasetVideoAttributes attribs in _mosaicDatasetVideoAttributes)
                    {
                        if (!trackcancel.Continue())
                        {
                            message.AddMessage("Cancelling...");
                            break;
                        }

                        IFeatureClass featClass = targetMosaicDataset.Catalog;
                        // The catalog feature class is locked exclusively for each pass and
                        // returned to a shared lock in finally, even when the update throws.
                        ISchemaLock schemaLock = (ISchemaLock)featClass;
                        try
                        {
                            schemaLock.ChangeSchemaLock(esriSchemaLock.esriExclusiveSchemaLock);

                            // A null filter selects every catalog row, and with recycling off each
                            // NextFeature call returns a separate feature object.
                            IFeatureCursor featCursor = featClass.Update(null, false);  //second parameter specifies recycling

                            IFeature feat;
                            while ((feat = featCursor.NextFeature()) != null)
                            {
                                string imageNameFieldName = "Name";
                                // The Name value is cast to string and compared exactly, including
                                // case, with each record's base file name.
                                int imagNameFieldIndex = feat.Fields.FindField(imageNameFieldName);
                                string imageName = (string)feat.get_Value(imagNameFieldIndex);

                                MosaicDatasetVideoAttributes foundAttribs = _mosaicDatasetVideoAttributes.Find(x => Path.GetFileNameWithoutExtension(x.ImageName) == imageName);
                                if (foundAttribs != null)
                                {
                                    // Elapsed time is written as
                                    // days.hours:minutes:seconds:hundredths, so 1 minute 5.5
                                    // seconds becomes "00.00:01:05:50".
                                    feat.set_Value(feat.Fields.FindField(_elapsedTimeFieldName), foundAttribs.ElapsedTime.ToString(@"dd\.hh\:mm\:ss\:ff"));
                                    feat.set_Value(feat.Fields.FindField(_sensorLatitudeFieldName), foundAttribs.SensorLatitude);
                                    feat.set_Value(feat.Fields.FindField(_sensorLongitudeFieldName), foundAttribs.SensorLongitude);
                                    feat.set_Value(feat.Fields.FindField(_sensorAltitudeFieldName), foundAttribs.SensorAltitude);

                                    // The time stamp fields are left as they are when no row
                                    // parsed a time stamp.
                                    if (foundAttribs.PrecisionTimeStamp.HasValue)
                                    {
                                        // The date field gets month-day-year text with 24-hour
                                        // time. The string field gets an abbreviated month name
                                        // and milliseconds. Both formats use the current culture.
                                        feat.set_Value(feat.Fields.FindField(_precisionTimeStampEsriFieldName), foundAttribs.PrecisionTimeStamp.Value.ToString("MM-dd-yyyy HH:mm:ss"));
                                        feat.set_Value(feat.Fields.FindField(_precisionTimeStampFieldName), foundAttribs.PrecisionTimeStamp.Value.ToString("MMM. dd, yyyy. H:mm:ss.fff"));
                                    }
                                    // A null or empty source leaves the source field as it is.
                                    if (foundAttribs.FormattedSourceUri != null && foundAttribs.FormattedSourceUri.Length > 0)
                                    {
                                        feat.set_Value(feat.Fields.FindField(_sourceFieldName), foundAttribs.FormattedSourceUri);
                                    }
                                    
                                    // Only features with a matching record are written back
                                    // through the cursor.
                                    featCursor.UpdateFeature(feat);
                                }
                            }

                            // clean up any remaining references
                            System.Runtime.InteropServices.Marshal.ReleaseComObject(featCursor);
                            // Releases the COM cursor before finally downgrades the lock.
                            featClass = null; feat = null;
                        }
                        finally
                        {
                            //always return to a shared schema lock
                            schemaLock.ChangeSchemaLock(esriSchemaLock.esriSharedSchemaLock);
                        }
                    }
                }

                // Reports cancellation however far the run got.
                if (!trackcancel.Continue())
                {
                    message.AddMessage("Mosaic Video Frames has been cancelled.");
                }

            }
            catch (Exception ex)
            {
                // Any exception, including the rethrown workspace cast error, ends the run here
                // and is recorded as an error.
                message.AddError(1, String.Concat("Execute(): ", ex.Message));
            }
        }
        #endregion

        /// <summary>
        /// Name object for this function, obtained from VideoFunctionFactory by tool name.
        /// </summary>
        public IName FullName
        {
            get
            {
                IGPFunctionFactory gpFunctionFactory = new VideoFunctionFactory();
                return (IName)gpFunctionFactory.GetFunctionName(_toolName);
            }
        }

        /// <summary>
        /// No parameter has a custom renderer.
        /// </summary>
        public object GetRenderer(IGPParameter pParam)
        {
            return null;
        }

        /// <summary>
        /// No help topic or help file is supplied.
        /// </summary>
        public int HelpContext
        {
            get { return 0; }
        }

        public string HelpFile
        {
            get { return ""; }
        }

        /// <summary>
        /// The check fails after the configured expiration date when the date restriction is on. It
        /// then needs a product that is already initialized or available, and the Image extension
        /// for that product.
        /// </summary>
        public bool IsLicensed()
        {
            if (VideoGeprocessingGlobal.IsLicenseDateRestricted)
            {
                DateTime currentDate = DateTime.Now;
                DateTime compareDate = VideoGeprocessingGlobal.LicenseExpirationDate;
                if (currentDate > compareDate)
                {
                    return false;
                }
            }

            IAoInitialize pAoi = new AoInitializeClass();
            esriLicenseProductCode defProd = default(esriLicenseProductCode);
            try
            {
                // A COM exception from this call is treated as unlicensed.
                defProd = pAoi.InitializedProduct();
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                return false;
            }

            _esriProdCode = default(esriLicenseProductCode);
            // The product already initialized wins. Otherwise Basic, Standard and Advanced are
            // tried in that order, and the first one reported available is taken.
            if (defProd != default(esriLicenseProductCode))
            {
                _esriProdCode = defProd;
            }
            else if (pAoi.IsProductCodeAvailable
                       (esriLicenseProductCode.esriLicenseProductCodeBasic)
                       == esriLicenseStatus.esriLicenseAvailable)
            {
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeBasic;
            }
            else if (pAoi.IsProductCodeAvailable
                       (esriLicenseProductCode.esriLicenseProductCodeStandard)
                       == esriLicenseStatus.esriLicenseAvailable)
            {
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeStandard;
            }
            else if (pAoi.IsProductCodeAvailable
                       (esriLicenseProductCode.esriLicenseProductCodeAdvanced)
                       == esriLicenseStatus.esriLicenseAvailable)
            {
                _esriProdCode = esriLicenseProductCode.esriLicenseProductCodeAdvanced;
            }

            // A product code still at its default means no product was found.
            if (_esriProdCode == default(esriLicenseProductCode))
            {
                return false;
            }

            esriLicenseStatus status = esriLicenseStatus.esriLicenseUnavailable;
            // The Image extension must be available for the chosen product.
            status = pAoi.IsExtensionCodeAvailable(_esriProdCode,
                       esriLicenseExtensionCode.esriLicenseExtensionCodeImageExt);

            if (status != esriLicenseStatus.esriLicenseAvailable)
            {
                return false;
            }

            return true;   // Function is always available for licensed users
        }

        public string MetadataFile
        {
            get
            {
                // Builds the path of the metadata XML in the same folder as this assembly's file.
                string assemblyLocation = Assembly.GetExecutingAssembly().Location;
                string directoryPath = Path.GetDirectoryName(assemblyLocation);
                directoryPath = Path.Combine(directoryPath, _metadatafile);
                return directoryPath;
            }
        }

        /// <summary>
        /// No custom dialog class is supplied.
        /// </summary>
        public UID DialogCLSID
        {
            get
            {
                return null;
            }
        }

        #endregion
    }
}
