/*
 * Publishes six video geoprocessing tools to ArcGIS through a factory class registered for COM.
 * ArcGIS asks the factory for its tool names, then asks for a name object or a new tool instance
 * by name. CreateGPFunctionNames builds the descriptive name objects by index 0 to 5, while
 * GetFunction maps each name string to its tool class. The six name strings must match across
 * CreateGPFunctionNames, GetFunction and GetFunctionName, or a listed tool cannot be opened.
 * Registration hooks add the class to the geoprocessing factory category, or remove it, when the
 * assembly is registered or unregistered for COM.
 */
using System;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.ADF; 
using ESRI.ArcGIS.ADF.CATIDs;
using ESRI.ArcGIS.Geoprocessing; 
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.esriSystem;

using ESRI.ArcGIS.Video.BaseGeoprocessing;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing;
using ESRI.ArcGIS.Video.GvParGeoprocessing;
using ESRI.ArcGIS.Video.CommonGeoprocessing;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    /// <summary>
    /// The fixed Guid is the COM class identity that registration records and that the CLSID
    /// property reports back.
    /// </summary>
    [ComVisible(true)]
    [Guid("ae112d0b-29ab-42d8-9013-6fbe7da94f42")]

    public class VideoFunctionFactory : IGPFunctionFactory
    {
        private IGPUtilities3 gpUtilities = new GPUtilitiesClass() as IGPUtilities3;

        // function construction method
        private IGPFunctionName CreateGPFunctionNames(long index)
        {
            // One new name object is built on each call; it is cast to IGPName below, so setting
            // those properties fills in the IGPFunctionName that is returned.
            IGPFunctionName gpFunctionName = new GPFunctionNameClass();
            // Every tool from this factory is marked as needing at least the Standard product
            // level.
            gpFunctionName.MinimumProduct = esriProductCode.esriProductCodeStandard;

            IGPName gpName;

            // An index outside 0 to 5 matches no case, so the caller gets an object with only
            // MinimumProduct set and no name or description.
            switch (index)
            {
                case (long)0:
                    gpName = (IGPName)gpFunctionName;
                    gpName.Description = "Extracts a video's metadata into feature classes";
                    gpName.DisplayName = "Extract Metadata from Video";
                    gpName.Name = "ExtractMetadataFromVideo";
                    // Factory links the name back to this instance, the object that can create the
                    // tool from Name.
                    gpName.Factory = this;
                    break;
                case (long)1:
                    gpName = (IGPName)gpFunctionName;
                    gpName.Description = "Converts a video into a mosaic dataset";
                    gpName.DisplayName = "Mosaic Video";
                    gpName.Name = "MosaicVideo";
                    gpName.Factory = this;
                    break;
                case (long)2:
                    gpName = (IGPName)gpFunctionName;
                    gpName.Description = "Extracts a video's spatial extent into a polygon feature class.";
                    gpName.DisplayName = "Extract Video Extent";
                    gpName.Name = "ExtractVideoExtent";
                    gpName.Factory = this;
                    break;
                case (long)3:
                    gpName = (IGPName)gpFunctionName;
                    gpName.Description = "Multiplex (combine) a metadata file and a video into a single file.";
                    gpName.DisplayName = "Video Multiplexer";
                    gpName.Name = "VideoMultiplexer";
                    gpName.Factory = this;
                    break;
                case (long)4:
                    gpName = (IGPName)gpFunctionName;
                    gpName.Description = "Converts a collection of video frames and metadata into a mosaic dataset";
                    gpName.DisplayName = "Mosaic Video Frames";
                    gpName.Name = "MosaicVideoFrames";
                    gpName.Factory = this;
                    break;
                case (long)5:
                    gpName = (IGPName)gpFunctionName;
                    gpName.Description = "Extracts video frames and metadata for orthomosaics.";
                    gpName.DisplayName = "Extract Video Frames for Orthomosaic";
                    gpName.Name = "ExtractVideoFramesForOrthomosaic";
                    gpName.Factory = this;
                    break;
            }
            return gpFunctionName;
        }

        /// <summary>
        /// Runs during COM registration with the class's registry key and adds the class to the
        /// geoprocessing function factory category so ArcGIS can find it.
        /// </summary>
        [ComRegisterFunction()]
        static void Reg(string regKey) { GPFunctionFactories.Register(regKey); }

        /// <summary>
        /// Runs during COM unregistration and removes the class from that category again.
        /// </summary>
        [ComUnregisterFunction()]
        static void Unreg(string regKey) { GPFunctionFactories.Unregister(regKey); }


        #region IGPFunctionFactory Members

        /// <summary>
        /// Name and Alias return the same toolbox label.
        /// </summary>
        public string Name
        {
            get { return "Full Motion Video Tools"; }
        }

        public string Alias
        {
            get { return "Full Motion Video Tools"; }
        }

        public UID CLSID
        {
            get
            {
                UID uidInstance = new UIDClass();
                // Format "B" gives the braced form of the class's Guid attribute, such as
                // {ae112d0b-...}.
                uidInstance.Value = this.GetType().GUID.ToString("B");
                return uidInstance;
            }
        }

        public IGPFunction GetFunction(string Name)
        {
            IGPFunction gpFunction = null;
            // Matching is exact and case-sensitive, so an unrecognized name returns null; each
            // successful call creates a new tool instance.
            switch (Name)
            {

                case "ExtractMetadataFromVideo":
                    gpFunction = new ExtractVideoMetadataFunction();
                    break;
                case "MosaicVideo":
                    gpFunction = new MosaicVideoFunction();
                    break;
                case "ExtractVideoExtent":
                    gpFunction = new ExtractVideoExtentFunction();
                    break;
                case "VideoMultiplexer":
                    gpFunction = new VideoMultiplexerFunction();
                    break;
                case "MosaicVideoFrames":
                    gpFunction = new MosaicVideoFramesFunction();
                    break;
                case "ExtractVideoFramesForOrthomosaic":
                    gpFunction = new ExtractVideoFramesForOrthomosaic();
                    break;
            }
            return gpFunction;
        }

        public IGPName GetFunctionName(string Name)
        {
            IGPName gpName = new GPFunctionNameClass();
            // Each known name maps to its index in CreateGPFunctionNames, which keeps descriptions
            // in one place; an unknown name returns null.
            switch (Name)
            {
                case "ExtractMetadataFromVideo":
                    return (IGPName)CreateGPFunctionNames(0);
                case "MosaicVideo":
                    return (IGPName)CreateGPFunctionNames(1);
                case "ExtractVideoExtent":
                    return (IGPName)CreateGPFunctionNames(2);
                case "VideoMultiplexer":
                    return (IGPName)CreateGPFunctionNames(3);
                case "MosaicVideoFrames":
                    return (IGPName)CreateGPFunctionNames(4);
                case "ExtractVideoFramesForOrthomosaic":
                    return (IGPName)CreateGPFunctionNames(5);
            }
            return null;
        }

        public IEnumGPName GetFunctionNames()
        {
            // EnumGPNameClass serves both as the array being filled and as the enumeration
            // returned, and it lists the tools in index order 0 to 5.
            IArray gpNames = new EnumGPNameClass();
            gpNames.Add(CreateGPFunctionNames(0));
            gpNames.Add(CreateGPFunctionNames(1));
            gpNames.Add(CreateGPFunctionNames(2));
            gpNames.Add(CreateGPFunctionNames(3));
            gpNames.Add(CreateGPFunctionNames(4));
            gpNames.Add(CreateGPFunctionNames(5));

            return (IEnumGPName)gpNames;
        }

        public IEnumGPEnvironment GetFunctionEnvironments()
        {
            // Returning null means the factory adds no environment settings of its own.
            return null;
        }        

        #endregion

    }
}
