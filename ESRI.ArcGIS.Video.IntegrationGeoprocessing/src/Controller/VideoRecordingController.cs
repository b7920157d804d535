using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Model;
using ESRI.ArcGIS.Video.BaseGeoprocessing.Controller;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects;
using ESRI.ArcGIS.Video.CommonGeoprocessing;
using ESRI.ArcGIS.Video.IntegrationGeoprocessing.Model;

namespace ESRI.ArcGIS.Video.IntegrationGeoprocessing.Controller
{
    public class VideoRecordingController : IVideoRecordingController
    {
        private const string _OIDFieldName = "OID";
        private const string _shapeFieldName = "SHAPE";

        #region Member Variables

        private IVideoItem videoItem;
        private IVideoRecordingInfo videoRecordingInfo;

        private string _platformVideoName = string.Empty;
        private string _frameCenterVideoName = string.Empty;
        private string _frameOutlineVideoName = string.Empty;

        
        #endregion

        #region Constructor

        public VideoRecordingController(IVideoItem item, IVideoRecordingInfo info)
        {
            videoItem = item;
            VideoRecordingInfo = info;
        }

        #endregion

        #region Properties

        public IVideoRecordingInfo VideoRecordingInfo
        {
            get { return videoRecordingInfo; }
            set { videoRecordingInfo = value; }
        }

        /// <summary>
        /// Names the platform, frame centre and frame outline layers for this item; a name stays
        /// unchanged when no unique name is returned.
        /// </summary>
        public void CreateDefaultFeatureClasses(IWorkspaceName name)
        {
            if (videoItem == null) return;
            if (videoItem.VideoItemInfo == null) return;

            IFeatureClassName fcName;
            string fcNamePrefix = string.Empty;

            // Files use their short name with spaces and dots removed, so "run 1.v2" gives
            // "run1v2_Platform"; streams use their GUID, as a URL is not a usable layer name.
            if (videoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive)
                fcNamePrefix = videoItem.VideoItemInfo.ShortName.Replace(" ", null).Replace(".", "") + "_Platform";
            else
                fcNamePrefix = "Stream" + videoItem.VideoItemInfo.VideoID.ToString() + "_Platform";

            // A name longer than 160 characters is cut to its first 159, so a long name can lose
            // its "_Platform" suffix.
            if (fcNamePrefix.Length > 160)
                fcNamePrefix = fcNamePrefix.Remove(159);

            fcName = GeneralArcObjectsFunctions.CreateUniqueFeatureClassNameFGDB(fcNamePrefix, name);

            if (fcName != null)
                VideoRecordingInfo.PlatformFCName = fcName;

            // Same naming rule as the platform layer, with the "_FrameCenter" suffix.
            if (videoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive)
                fcNamePrefix = videoItem.VideoItemInfo.ShortName.Replace(" ", null).Replace(".", "") + "_FrameCenter";
            else
                fcNamePrefix = "Stream" + videoItem.VideoItemInfo.VideoID.ToString() + "_FrameCenter";

            if (fcNamePrefix.Length > 160)
                fcNamePrefix = fcNamePrefix.Remove(159);

            fcName = GeneralArcObjectsFunctions.CreateUniqueFeatureClassNameFGDB(fcNamePrefix, name);

            if (fcName != null)
                VideoRecordingInfo.FrameCenterFCName = fcName;

            // Same naming rule again, with the "_FrameOutline" suffix.
            if (videoItem.VideoItemInfo.VideoFileType == VideoFileType.Archive)
                fcNamePrefix = videoItem.VideoItemInfo.ShortName.Replace(" ", null).Replace(".", "") + "_FrameOutline";
            else
                fcNamePrefix = "Stream" + videoItem.VideoItemInfo.VideoID.ToString() + "_FrameOutline";

            if (fcNamePrefix.Length > 160)
                fcNamePrefix = fcNamePrefix.Remove(159);

            fcName = GeneralArcObjectsFunctions.CreateUniqueFeatureClassNameFGDB(fcNamePrefix, name);

            if (fcName != null)
                VideoRecordingInfo.FrameOutlineFCName = fcName;
        }

        #endregion

        #region Instance Methods

        /// <summary>
        /// Start Recording of Video Metadata
        /// </summary>
        public void StartRecording()
        {
            // Goes through the item's controller, which after CreateVideoItemVM is this same
            // instance.
            videoItem.VideoRecordingController.VideoRecordingInfo.IsVideoArchivingEnabled = true;

        }


        /// <summary>
        /// Stop Recording of Video Metadata
        /// </summary>
        public void StopRecording()
        {
            videoItem.VideoRecordingController.VideoRecordingInfo.IsVideoArchivingEnabled = false;

        }

        /// <summary>
        /// Create Video Recording Feature Classes
        /// </summary>
        private void CreateRecordingFeatureClasses(MetadataInfo2 metadataInfo,
            IWorkspace workspace,
            out IFeatureClass platformFeatureClass,
            out IFeatureClass frameCenterFeatureClass,
            out IFeatureClass frameOutlineFeatureClass)
        {
            IFields platformFields = CreateFieldsFromMetadataInfo(metadataInfo, esriGeometryType.esriGeometryPoint);
            IFields platformValidateFields = GeneralArcObjectsFunctions.ValidateFieldsOrException(platformFields, workspace);

            IFields framePolyFields = CreateFieldsFromMetadataInfo(metadataInfo, esriGeometryType.esriGeometryPolygon);
            IFields frameOutlineValidateFields = GeneralArcObjectsFunctions.ValidateFieldsOrException(framePolyFields, workspace);

            IFeatureWorkspace fWorkspace = (IFeatureWorkspace)workspace;

            // The shape field name passed here must match the geometry field added in
            // CreateFieldsFromMetadataInfo.
            platformFeatureClass = fWorkspace.CreateFeatureClass(_platformVideoName, platformValidateFields,
                null, null, esriFeatureType.esriFTSimple, _shapeFieldName, string.Empty);
            frameCenterFeatureClass = fWorkspace.CreateFeatureClass(_frameCenterVideoName, platformValidateFields,
                null, null, esriFeatureType.esriFTSimple, _shapeFieldName, string.Empty);
            frameOutlineFeatureClass = fWorkspace.CreateFeatureClass(_frameOutlineVideoName, frameOutlineValidateFields,
                null, null, esriFeatureType.esriFTSimple, _shapeFieldName, string.Empty);

        }

        /// <summary>
        /// Used to create a metadata based featureclass.
        /// </summary>
        /// <param name="metadata">Meta data info which contains the attributes</param>
        /// <param name="geometryType">Geometry type of the feature class</param>
        /// <returns></returns>
        private static IFields CreateFieldsFromMetadataInfo(MetadataInfo2 metadata, esriGeometryType geometryType)
        {
            FieldsClass fields = new FieldsClass();

            fields.AddField(GeneralArcObjectsFunctions.CreateOIDField(_OIDFieldName));

            fields.AddField(GeneralArcObjectsFunctions.CreateGeometryField(_shapeFieldName, geometryType));

            foreach (KeyValuePair<MetaDataUID, MetadataAttribute> pair in metadata.MetadataAttributes)
            {
                string fieldName = pair.Value.EsriFieldName;
                if (fields.FindField(fieldName) == -1)
                {
                    IField field = CreateMetadataAttributeField(fieldName, pair.Value);
                    fields.AddField(field);
                }
            }

            return fields;
        }

        /// <summary>
        /// Maps the attribute's .NET type to a geodatabase field type; types with no mapping,
        /// including a null type, become strings.
        /// </summary>
        private static IField CreateMetadataAttributeField(string fieldName, MetadataAttribute metadataAttribute)
        {
            IFieldEdit fieldEdit = new FieldClass();

            fieldEdit.Name_2 = fieldName;
            fieldEdit.AliasName_2 = fieldName;

            switch (Type.GetTypeCode(metadataAttribute.SystemType))
            {
                #region Default
                case TypeCode.Empty:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                    break;
                #endregion

                #region Text
                case TypeCode.Char:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                    // A char is stored as a one-character string.
                    fieldEdit.Length_2 = 1;
                    break;
                case TypeCode.String:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                    fieldEdit.Length_2 = 4096;
                    break;
                #endregion

                #region Short
                case TypeCode.Boolean:
                // Booleans and bytes are stored as small integers.
                case TypeCode.SByte:
                case TypeCode.Byte:
                case TypeCode.Int16:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeSmallInteger;
                    fieldEdit.Length_2 = 5;
                    break;
                #endregion

                #region Float
                case TypeCode.Single:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeSingle;
                    break;
                #endregion

                #region Double
                case TypeCode.Double:
                // Decimal is stored as double and can lose precision.
                case TypeCode.Decimal:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    break;
                #endregion

                #region Integer
                case TypeCode.UInt16:
                case TypeCode.Int32:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeInteger;
                    fieldEdit.Length_2 = 9;
                    break;
                #endregion

                #region Long
                // These are stored as doubles, so values above 2^53 can lose precision.
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeDouble;
                    break;
                #endregion

                #region DateTime
                case TypeCode.DateTime:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeDate;
                    break;
                #endregion

                #region Generic
                case TypeCode.Object:
                    // Guid is the only object type with its own field type; every other object is
                    // stored as a blob.
                    if (metadataAttribute.SystemType == typeof(Guid))
                    {
                        fieldEdit.Type_2 = esriFieldType.esriFieldTypeGUID;
                    }
                    else
                    {
                        fieldEdit.Type_2 = esriFieldType.esriFieldTypeBlob;
                    }
                    break;
                #endregion

                #region Default
                default:
                    fieldEdit.Type_2 = esriFieldType.esriFieldTypeString;
                    break;
                #endregion
            }

            return (IField)fieldEdit;
        }

        private delegate void LoadRecordedLayersDelegate();

        #endregion
    }
}
