/*
 * Buffers video metadata samples for one video item and writes them as features into up to three
 * geodatabase feature classes: platform points, target points and frame-outline polygons. A
 * subscribed metadata producer raises events, and HandleVideoMetadataChanged keeps one event in
 * every RecordingRate events and enqueues it. A caller later invokes WriteQueuedMetadata, which
 * drains the queue under its lock and writes that batch to each open feature class. Setting
 * VideoItem only records serialized feature-class names and marks them changed. The next write
 * opens each class, or creates it from the first queued sample's attributes, so the schema comes
 * from real data. The queue and the archive locations use separate locks, so enqueuing and writing
 * can happen on different threads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.Carto;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Logging;
using SpatialReferenceExtensions = ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions.SpatialReferenceExtensions;
using static ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions.GeodatabaseExtensions;
using log4net;
namespace ESRI.ArcGIS.Video.Base.Controller
{
    public partial class MetadataGeodatabaseArchive2
    {
        /// <summary>
        /// Default sampling interval in metadata events; the worker passes its own value through
        /// RecordingRate when archiving starts.
        /// </summary>
        private int _recordingRate = 20;
        /// <summary>
        /// Position in the sampling cycle; a value of 1 means the next event that passes the checks
        /// is enqueued.
        /// </summary>
        private int _recordingRateCounter = 1;
        private IVideoItem _videoItem;
        /// <summary>
        /// Set when any archive name binary changes, and consumed by OpenArchiveLocationsIfNeeded
        /// on the next write. Read and written only under _archiveLocationLock.
        /// </summary>
        private bool ArchiveLocationChanged { get; set; }
        /// <summary>
        /// Guards the name binaries, the three feature-class references and ArchiveLocationChanged,
        /// so a location change cannot interleave with reopening the classes.
        /// </summary>
        private readonly object _archiveLocationLock = new object();
        private IMetadataProducer _metadataProducer;
        private IFeatureClass _platformFeatureClass;
        private IFeatureClass _frameOutlineFeatureClass;
        private IFeatureClass _targetFeatureClass;
        /// <summary>
        /// Serialized IName of each target feature class. The byte arrays are compared to detect a
        /// real location change, and they are deserialized again when the class is opened.
        /// </summary>
        private byte[] _platformFeatureClassNameBinary;
        private byte[] _frameOutlineFeatureClassNameBinary;
        private byte[] _targetFeatureClassNameBinary;
        private const string _shapeFieldName = "SHAPE";
        private const string _objectIDFieldName = "OBJECTID";
        private const string _unixTimeStampFieldName = "UNIX_Time_Stamp";
        private const string _unixTimeStampEsriFieldName = "UNIX_Time_Stamp_Esri";
        private const string _unixTimeStampMISBFormatting = "MMM. dd, yyyy. H:mm:ss.fff";
        private const string _videoPathFieldName = "Video_Source";
        public IVideoItem VideoItem
        {
            // The getter is internal; the worker reads it to key its dictionary, and this class
            // dereferences it on every enqueue and write.
            internal get
            {
                return _videoItem;
            }
            set
            {
                _videoItem = value;
                if (_videoItem != null)
                {
                    // Only records the names and flags a change; no geodatabase is touched until
                    // WriteQueuedMetadata runs. Throws if the item has no recording controller or
                    // recording info.
                    SetArchiveLocations(_videoItem.VideoRecordingController.VideoRecordingInfo.PlatformFCName,
                                        _videoItem.VideoRecordingController.VideoRecordingInfo.FrameOutlineFCName,
                                        _videoItem.VideoRecordingController.VideoRecordingInfo.FrameCenterFCName);
                }
            }
        }
        public IMetadataProducer MetadataProducer
        {
            private get
            {
                return _metadataProducer;
            }
            set
            {
                IMetadataProducer oldMetadataProducer = _metadataProducer;
                // Unsubscribe from any previous metadata producer.
                if (oldMetadataProducer != null)
                {
                    // Without this, a replaced producer would keep raising events into this
                    // archive.
                    oldMetadataProducer.VideoMetadataChanged -= HandleVideoMetadataChanged;
                }
                _metadataProducer = value;
                // Subscribe for the new metadata producer.
                if (_metadataProducer != null)
                {
                    _metadataProducer.VideoMetadataChanged += HandleVideoMetadataChanged;
                }
            }
        }
        /// <summary>
        /// Pending samples. Every access locks on the list itself, including DrainQueue, so Add and
        /// drain never interleave.
        /// </summary>
        private readonly List<MetadataInfo2> _queue = new List<MetadataInfo2>();

        // Field indexes used to set values on features being inserted.
        private readonly IDictionary<string, int> _platformFieldIndexes = new Dictionary<string, int>();

        /// <summary>
        /// These caches are cleared whenever archive locations are set, so indexes from an old
        /// feature class are never reused on a new one.
        /// </summary>
        private readonly IDictionary<string, int> _frameOutlineFieldIndexes = new Dictionary<string, int>();

        private readonly IDictionary<string, int> _targetFieldIndexes = new Dictionary<string, int>();
        
        private static readonly ILog log = ApplicationLog.GetLog(typeof(MetadataGeodatabaseArchive2));
        public List<MetadataInfo2> Queue
        {
            get
            {
                lock (_queue)
                {
                    return _queue;
                }
            }
        }
        public bool QueueEmpty
        {
            get
            {
                lock (_queue)
                {
                    return _queue.Count == 0;
                }
            }
        }
        public int RecordingRate
        {
            get
            {
                return _recordingRate;
            }
            set
            {
                _recordingRate = value;
            }
        }
        /// <summary>
        /// Takes all pending samples in one atomic step. Samples enqueued while a batch is being
        /// written go into the next batch rather than being lost or written twice.
        /// </summary>
        private List<MetadataInfo2> DrainQueue()
        {
            lock (_queue)
            {
                var items = new List<MetadataInfo2>(_queue);
                _queue.Clear();
                return items;
            }
        }

        /// <summary>
        /// Adds a field for each metadata attribute whose Esri field name is not yet in the
        /// collection. It works only if the collection supports IFieldsEdit; otherwise it does
        /// nothing. Duplicate names are added once.
        /// </summary>
        private static void AddFieldsToCollection(MetadataInfo2 metadata, IFields fields)
        {
            var fieldsEdit = fields as IFieldsEdit;

            if (fieldsEdit == null)
                return;

            foreach (var kvp in metadata.MetadataAttributes)
            {
                var fieldName = kvp.Value.EsriFieldName;

                if (fieldsEdit.FindField(fieldName) == -1)
                {
                    var field = CreateMetadataAttributeField(fieldName, kvp.Value);
                    fieldsEdit.AddField(field);
                }
            }
        }

        /// <summary>
        /// Copies each attribute's ReturnValue into the buffer field that has the same Esri name.
        /// Attributes whose description is one of the listed start-time names are first reformatted
        /// by ConvertToEsriFieldTypeDateFormat. Any exception while setting one attribute is
        /// caught, and the loop moves on to the next attribute.
        /// </summary>
        private static void AssignFeatureValues(IFeatureBuffer buffer, MetadataInfo2 metadataInfo, IEnumerable<KeyValuePair<string, int>> fieldIndexes)
        {
            try
            {
                foreach (var kvp in metadataInfo.MetadataAttributes)
                {
                    try
                    {
                        var fieldIndex = buffer.Fields.FindField(kvp.Value.EsriFieldName);

                        if (kvp.Value.Description == "Start_Date_Time" || //UAS GPS2 Data' Channel Description
                            kvp.Value.Description == "Start_Date_Time" || //Universal Domain Vocabulary(UDV)
                            kvp.Value.Description == "Start_Date_Time_UTC" || //Universal Domain Vocabulary Event Metadata(UDVE)
                            kvp.Value.Description == "Event_Start_Time_UTC" || //MISB
                            kvp.Value.Description == "Event_Start_Date_Time" || //Universal Domain Vocabulary(UDV)

                            kvp.Value.Description == "Event_Start_Date_Time_UTC" || //Universal Domain Vocabulary Event Metadata(UDVE)
                            kvp.Value.Description == "User_Defined_Time_Stamp") //UAS GPS2 Data' Channel Description
                        {
                            buffer.set_Value(fieldIndex, (ConvertToEsriFieldTypeDateFormat(kvp.Value.ReturnValue.ToString())));
                        }
                        else
                        {
                            buffer.set_Value(fieldIndex, kvp.Value.ReturnValue);
                        }
                    }
                    catch (Exception)
                    {
                        
                    }
                }
            }
            catch (Exception)
            {
                
            }
        }

       
        /// <summary>
        /// Opens the workspace named by the feature-class name and validates the fields against it.
        /// It trims field names to the limit for that database type, validates the table name, and
        /// creates a simple feature class whose geometry column is SHAPE. A creation failure is
        /// logged and null is returned.
        /// </summary>
        private static IFeatureClass CreateFeatureClass(IFeatureClassName featureClassName, IFields fields)
        {
            var datasetName = ((IDatasetName)featureClassName);
            var workspace = (IWorkspace)((IName)datasetName.WorkspaceName).Open();
            var fieldChecker = new FieldCheckerClass
            {
                ValidateWorkspace = workspace
            };

            IFields fixedFields;
            IEnumFieldError enumFieldError;
            // fixedFields is the checker's corrected copy, and it, not the input, is what gets
            // created.
            ValidateFieldsOrException(fields, workspace, out enumFieldError, out fixedFields);

            // Get maximum allowed length of name/aliases.
            var maxLength = 30;
            // Oracle allows 30 characters, SQL Server 128, and every other workspace type 160; the
            // initial 30 is always overwritten.
            switch (GeneralArcObjectsFunctions.GetEsriConnectionDBMS(workspace))
            {
                case esriConnectionDBMS.esriDBMS_Oracle:
                    maxLength = 30;
                    break;
                case esriConnectionDBMS.esriDBMS_SQLServer:
                    maxLength = 128;
                    break;
                default:
                    maxLength = 160;
                    break;
            }

            // Make sure that the field names are valid for the workspace.
            GeneralArcObjectsFunctions.TrimFieldsToMaximumFieldLength(maxLength, false, ref fixedFields);

            // Create the feature class.
            string fcName;
            // The dataset name can be adjusted by the checker, so the created class may carry a
            // different name than the one requested.
            fieldChecker.ValidateTableName(datasetName.Name, out fcName);
            try
            {
                return ((IFeatureWorkspace)workspace).CreateFeatureClass(fcName, fixedFields, null, null,
                    esriFeatureType.esriFTSimple, _shapeFieldName, string.Empty);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            return null;
        }

        private static IField CreateOidField()
        {
            IFieldEdit oidField = new FieldClass();
            oidField.Name_2 = _objectIDFieldName;
            oidField.Type_2 = esriFieldType.esriFieldTypeOID;

            return oidField;
        }

        /// <summary>
        /// Builds the SHAPE field for the requested geometry type, always in WGS 1984, so platform
        /// and target points and outline polygons share one spatial reference.
        /// </summary>
        private static IField CreateGeometryField(esriGeometryType geometryType)
        {
            var geometryDef = new GeometryDefClass();
            geometryDef.GeometryType = geometryType;

            var spatialReference = SpatialReferenceExtensions.CreateSpatialReferenceWgs1984();
            geometryDef.SpatialReference = spatialReference;

            IFieldEdit shapeField = new FieldClass();
            shapeField.Name_2 = _shapeFieldName;
            shapeField.Type_2 = esriFieldType.esriFieldTypeGeometry;
            shapeField.GeometryDef_2 = geometryDef;

            return shapeField;
        }

        /// <summary>
        /// Field order is OID, SHAPE, one field per distinct metadata attribute, then
        /// UNIX_Time_Stamp, UNIX_Time_Stamp_Esri and Video_Source.
        /// </summary>
        private static IFields CreateInitialFieldsCollection(MetadataInfo2 metadata, esriGeometryType geometryType)
        {
            var fields = new FieldsClass();
            fields.AddField(CreateOidField());
            fields.AddField(CreateGeometryField(geometryType));

            foreach (var kvp in metadata.MetadataAttributes)
            {
                // Skipped here because it is added below as a fixed 4096-character string,
                // whatever type the attribute carries; adding it in the loop too would duplicate
                // the name.
                if (kvp.Value.EsriFieldName == _unixTimeStampFieldName)
                {
                    continue;
                }
                var fieldName = kvp.Value.EsriFieldName;

                if (fields.FindField(fieldName) == -1)
                {
                    var field = CreateMetadataAttributeField(fieldName, kvp.Value);
                    fields.AddField(field);
                }
            }            

            // Holds the raw time stamp text up to 4096 characters.
            IFieldEdit Unix_Time_Stamp_Field = new FieldClass();
            Unix_Time_Stamp_Field.Name_2 = _unixTimeStampFieldName;
            Unix_Time_Stamp_Field.AliasName_2 = _unixTimeStampFieldName;
            Unix_Time_Stamp_Field.Type_2 = esriFieldType.esriFieldTypeString;
            Unix_Time_Stamp_Field.Length_2 = 4096;
            fields.AddField(Unix_Time_Stamp_Field);

            // Date-typed companion field, so the time stamp can be queried as a date.
            IFieldEdit Unix_Time_Stamp_Esri_Field = new FieldClass();
            Unix_Time_Stamp_Esri_Field.Name_2 = _unixTimeStampEsriFieldName;
            Unix_Time_Stamp_Esri_Field.AliasName_2 = _unixTimeStampEsriFieldName;
            Unix_Time_Stamp_Esri_Field.Type_2 = esriFieldType.esriFieldTypeDate; 
            fields.AddField(Unix_Time_Stamp_Esri_Field);


            // Receives the source video path that WriteQueuedMetadata passes in, or an empty
            // string.
            IFieldEdit Video_Stamp_Field = new FieldClass();
            Video_Stamp_Field.Name_2 = _videoPathFieldName;
            Video_Stamp_Field.AliasName_2 = _videoPathFieldName;
            Video_Stamp_Field.Type_2 = esriFieldType.esriFieldTypeString;
            Video_Stamp_Field.Length_2 = 4096;
            fields.AddField(Video_Stamp_Field);

            return fields;
        }

        /// <summary>
        /// Maps the attribute's CLR type to an Esri field type and uses its Description as the
        /// alias. Types wider than a 32-bit signed integer map to Double. For example, a UInt32
        /// value such as 4,000,000,000 cannot fit esriFieldTypeInteger. UInt16 values up to 65535
        /// do fit, so UInt16 maps to Integer rather than SmallInteger.
        /// </summary>
        private static IField CreateMetadataAttributeField(string fieldName, MetadataAttribute metadataAttribute)
        {
            IFieldEdit field = new FieldClass();
            field.Name_2 = fieldName;
            field.AliasName_2 = metadataAttribute.Description;

            switch (Type.GetTypeCode(metadataAttribute.SystemType))
            {
                case TypeCode.String:
                    field.Type_2 = esriFieldType.esriFieldTypeString;
                    field.Length_2 = 4096;
                    break;
                case TypeCode.Char:
                    field.Type_2 = esriFieldType.esriFieldTypeString;
                    field.Length_2 = 1;
                    break;
                case TypeCode.Boolean:
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                    field.Type_2 = esriFieldType.esriFieldTypeSmallInteger;
                    field.Length_2 = 5;
                    break;
                case TypeCode.Single:
                    field.Type_2 = esriFieldType.esriFieldTypeSingle;
                    break;
                case TypeCode.Double:
                case TypeCode.Decimal:
                    field.Type_2 = esriFieldType.esriFieldTypeDouble;
                    break;
                case TypeCode.Int32:
                case TypeCode.UInt16:
                    field.Type_2 = esriFieldType.esriFieldTypeInteger;
                    field.Length_2 = 9;
                    break;
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                    field.Type_2 = esriFieldType.esriFieldTypeDouble;
                    break;
                case TypeCode.DateTime:
                    field.Type_2 = esriFieldType.esriFieldTypeDate;
                    break;
                // Guid is the only Object-coded type that gets a typed column; any other object is
                // stored as a blob.
                case TypeCode.Object:
                    if (metadataAttribute.SystemType == typeof(Guid))
                    {
                        field.Type_2 = esriFieldType.esriFieldTypeGUID;
                    }
                    else
                    {
                        field.Type_2 = esriFieldType.esriFieldTypeBlob;
                    }
                    break;
                // Empty and any unlisted code fall back to a string field with no explicit length.
                case TypeCode.Empty:
                default:
                    field.Type_2 = esriFieldType.esriFieldTypeString;
                    break;
            }

            return field;
        }
  
        /// <summary>
        /// Reads a compact stamp laid out as yyyyMMddHHmmss by fixed positions: year 0–3, month
        /// 4–5, day 6–7, hour 8–9, minutes 10–11, seconds 12–13. It returns "MM/dd/yyyy HH:mm:ss"
        /// plus a meridiem. The hour stays in 24-hour form, and hour "09" gets AM while "14" gets
        /// PM.
        /// </summary>
        private static string ConvertToEsriFieldTypeDateFormat(string inputTime)
        {
            try
            {
                
                var timeBuilder = ((string.Empty
                    + inputTime.Substring(4, 2) + "/") //Month
                    + inputTime.Substring(6, 2) + "/") // Day
                    + inputTime.Substring(0, 4) + " "; //Year
                var timeString = inputTime.Substring(8, 2);
                return ((((timeBuilder + timeString + ":")
                    + inputTime.Substring(10, 2) + ":")
                    + inputTime.Substring(12, 2) + " ")
                    + ((Convert.ToInt32(timeString) < 12) ? "AM" : "PM"));
            }
            catch (Exception)
            {
                // Input shorter than 14 characters, or a non-numeric hour, lands here.
                return String.Empty;

            }


        }

        /// <summary>
        /// Runs only when a location change is pending. It clears all three references first, so a
        /// null name leaves that class unused rather than still pointing at the old one. It reopens
        /// each named class using this sample as the schema template, then adds any of the sample's
        /// attributes that the class lacks.
        /// </summary>
        private void OpenArchiveLocationsIfNeeded(MetadataInfo2 metadata)
        {
            lock (_archiveLocationLock)
            {
                if (!ArchiveLocationChanged)
                    return;
                _platformFeatureClass = null;
                _targetFeatureClass = null;
                _frameOutlineFeatureClass = null;
                // Reset before opening, so a failure below is not retried on every later write
                // until the locations change again.
                ArchiveLocationChanged = false;

                if (_platformFeatureClassNameBinary != null)
                {
                    _platformFeatureClass = OpenOrCreateFeatureClass(_platformFeatureClassNameBinary, metadata, esriGeometryType.esriGeometryPoint);
                    AddFieldsToCollection(metadata, _platformFeatureClass.Fields);
                }

                if (_targetFeatureClassNameBinary != null)
                {
                    _targetFeatureClass = OpenOrCreateFeatureClass(_targetFeatureClassNameBinary, metadata, esriGeometryType.esriGeometryPoint);
                    AddFieldsToCollection(metadata, _targetFeatureClass.Fields);
                }

                if (_frameOutlineFeatureClassNameBinary != null)
                {
                    _frameOutlineFeatureClass = OpenOrCreateFeatureClass(_frameOutlineFeatureClassNameBinary, metadata, esriGeometryType.esriGeometryPolygon);
                    AddFieldsToCollection(metadata, _frameOutlineFeatureClass.Fields);
                }
            }
        }

        /// <summary>
        /// Deserializes the stored name and tries to open it; only when opening fails is a new
        /// class created with the initial schema for this geometry type.
        /// </summary>
        private static IFeatureClass OpenOrCreateFeatureClass(byte[] nameBinary, MetadataInfo2 metadata, esriGeometryType geometryType)
        {
            var name = (IName)new FeatureClassNameClass();
            name.FromBinaryArray(nameBinary);

            IFeatureClass featureClass;

            if (!((IName)name).TryOpen(out featureClass))
            {
                var fields = CreateInitialFieldsCollection(metadata, geometryType);
                featureClass = CreateFeatureClass((IFeatureClassName)name, fields);
            }

            return featureClass;
        }

        /// <summary>
        /// Each argument may be null, which turns that archive off at the next write. The flag is
        /// OR-ed, so a change that has not yet been consumed by a write stays pending.
        /// </summary>
        private void SetArchiveLocations(IFeatureClassName platformName, IFeatureClassName outlineName,
                                         IFeatureClassName targetName)
        {
            lock (_archiveLocationLock)
            {
                var platformChanged = SetNameBinaryIfDifferent(ref _platformFeatureClassNameBinary, platformName);
                _platformFieldIndexes.Clear();

                var outlineChanged = SetNameBinaryIfDifferent(ref _frameOutlineFeatureClassNameBinary, outlineName);
                _frameOutlineFieldIndexes.Clear();

                var targetChanged = SetNameBinaryIfDifferent(ref _targetFeatureClassNameBinary, targetName);
                _targetFieldIndexes.Clear();

                ArchiveLocationChanged |= platformChanged | outlineChanged | targetChanged;
            }
        }

        /// <summary>
        /// Stores the new name's binary and reports whether it differs from the old one. A missing
        /// old value compares as empty, so the first non-empty name always counts as a change. A
        /// null new value clears the target and is a change only if something was stored.
        /// </summary>
        private static bool SetNameBinaryIfDifferent(ref byte[] target, IFeatureClassName newValue)
        {
            bool changed;
            if (newValue != null)
            {
                var oldBinary = target;
                var newBinary = ((IName)newValue).ToBinaryArray();
                target = newBinary;
                changed = !newBinary.SequenceEqual(oldBinary ?? new byte[0]);
            }
            else
            {
                changed = target != null;
                target = null;
            }
            return changed;
        }

        /// <summary>
        /// Runs the field checker for the target workspace and returns its corrected field set.
        /// Each reported error is formatted as a warning line naming the field and its index in the
        /// input collection.
        /// </summary>
        private static void ValidateFieldsOrException(IFields fields, IWorkspace workspace, out IEnumFieldError fieldErrors, out IFields fixedFields)
        {
            var fieldChecker = new FieldCheckerClass
            {
                ValidateWorkspace = workspace
            };

            fieldChecker.Validate(fields, out fieldErrors, out fixedFields);


            var messageBuilder = new System.Text.StringBuilder();
            foreach (IFieldError fieldError in fieldErrors.GetEnumerator())
            {
                var errorFieldIndex = fieldError.FieldIndex;
                var errorFieldName = fields.Field[fieldError.FieldIndex].Name;
                switch (fieldError.FieldError)
                {
                    case esriFieldNameErrorType.esriDuplicatedFieldName:
                        messageBuilder.AppendFormat("WARNING: The field {0}({1}) is a duplicate of another field.\n", errorFieldName, errorFieldIndex);
                        continue;
                    case esriFieldNameErrorType.esriInvalidCharacter:
                        messageBuilder.AppendFormat("WARNING: The field name {0}({1}) contains an invalid character.\n", errorFieldName, errorFieldIndex);
                        continue;
                    case esriFieldNameErrorType.esriInvalidFieldNameLength:
                        messageBuilder.AppendFormat("WARNING: The field name {0}({1}) is too long.\n", errorFieldName, errorFieldIndex);
                        continue;
                    case esriFieldNameErrorType.esriNoFieldError:
                        messageBuilder.AppendFormat("WARNING: The field {0}({1}) is not a field.\n", errorFieldName, errorFieldIndex);
                        continue;
                    case esriFieldNameErrorType.esriSQLReservedWord:
                        messageBuilder.AppendFormat("WARNING: The field {0}({1}) contains/uses a reserved word.\n", errorFieldName, errorFieldIndex);
                        continue;
                }
            }
        }

        #region WriteToGdbVariables

        /// <summary>
        /// Makes up to retries attempts until WriteFeatures reports success. With 5 retries, four
        /// COMExceptions are swallowed and a fifth is rethrown. Any other exception type escapes on
        /// the first attempt. A retries value of 0 or less makes no attempt and returns false.
        /// </summary>
        private static bool WriteFeaturesWithRetries(IEnumerable<MetadataInfo2> itemsToArchive,
                                                     IFeatureClass featureClass,
                                                     IDictionary<string, int> fieldIndexes,
                                                     VideoRecordingType featureClassArchiveType,
                                                     bool correctGeometry,
                                                     int retries,
                                                     string videoPath)
        {
            // Status variable set to true on successful operations in the try block.
            var status = false;

            while (!status && retries > 0)
            {
                retries--;
                try
                {
                    status = WriteFeatures(itemsToArchive, featureClass, fieldIndexes, featureClassArchiveType, correctGeometry, videoPath);
                }
                catch (System.Runtime.InteropServices.COMException)
                {
                    if (retries <= 0)
                    {
                        throw;
                    }
                }
            }
            return status;
        }

        #endregion

        #region public (Calls from wider system (e.g.: MainController) and from self)

        /// <summary>
        /// Requires VideoItem to be set. Samples are dropped while archiving is disabled or the
        /// player has no open video, so nothing accumulates for a closed stream.
        /// </summary>
        public void EnqueueMetadata(MetadataInfo2 metadata)
        {
            if (!VideoItem.VideoRecordingController.VideoRecordingInfo.IsVideoArchivingEnabled ||
                VideoItem.VideoMasterController.VideoPlayerController.VideoPlayerState ==
                VideoState.NotOpen)
                return;

            lock (_queue)
            {
                _queue.Add(metadata);
            }
        }

        /// <summary>
        /// Writes one drained batch to every open feature class. Each class receives the same list
        /// of samples, with its own field-index cache and archive type. Returns true once the
        /// writes have been attempted, including when the queue was empty. A COMException that
        /// survives the retries propagates.
        /// </summary>
        public bool WriteQueuedMetadata(int retries)
        {
            var metadataList = DrainQueue();

            if (metadataList.Count == 0)
                return true;

            // Get the metadata using the future Geodatabase features.
            OpenArchiveLocationsIfNeeded(metadataList[0]);

            string sourceVideoPath = "";
            if (VideoItem.VideoItemInfo.FormattedSourceUri != null)
            {
                sourceVideoPath = VideoItem.VideoItemInfo.FormattedSourceUri;
            }

            if (_platformFeatureClass != null)
            {
                // currently we can check platform feature class before attempting to write features, but 
                // we don't have that option for the frame outline yet
                WriteFeaturesWithRetries(metadataList, _platformFeatureClass, _platformFieldIndexes, VideoRecordingType.Platform, false, retries, sourceVideoPath);
            }

            if (_frameOutlineFeatureClass != null)
            {
                // Only the outline write uses geometry correction, and it follows the video item's
                // current setting.
                var correctGeometry = VideoItem.VideoItemInfo.IsFrameOutlineCorrectionEnabled;
                WriteFeaturesWithRetries(metadataList, _frameOutlineFeatureClass, _frameOutlineFieldIndexes, VideoRecordingType.Outline, correctGeometry, retries, sourceVideoPath);
            }

            if (_targetFeatureClass != null)
            {
                WriteFeaturesWithRetries(metadataList, _targetFeatureClass, _targetFieldIndexes, VideoRecordingType.Target, false, retries, sourceVideoPath);
            }
                     
            // Redraws only the geography phase over the current extent, so newly written features
            // appear on the map.
            var activeView = ArcMap.Document.FocusMap as IActiveView;
            activeView.PartialRefresh(esriViewDrawPhase.esriViewGeography, null, activeView.Extent);
            return true;
        }

        #endregion

        #region Event methods
        /// <summary>
        /// Ignores events until the item and its recording info exist and archiving is enabled.
        /// With RecordingRate N of 2 or more, events 1, N+1, 2N+1 and so on are enqueued, one in
        /// every N: at the default 20 these are events 1, 21 and 41. A rate of 1 or less enqueues
        /// every second event, because the reset step also skips one event.
        /// </summary>
        private void HandleVideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            if (VideoItem == null)
                return;
            if (VideoItem.VideoRecordingController == null)
                return;
            if (VideoItem.VideoRecordingController.VideoRecordingInfo == null)
                return;
            if (!VideoItem.VideoRecordingController.VideoRecordingInfo.IsVideoArchivingEnabled)
                return;
            // VideoFrameCounter Timer algorithm
            // if Frame 1 EnqueueMetadata
            // Then wait "RecordingRate" # of frame(s)
            if (_recordingRateCounter == 1)
            {
                EnqueueMetadata(e.MetadataInfo2);
                _recordingRateCounter++;
            }
            else if (_recordingRateCounter == _recordingRate || _recordingRateCounter > _recordingRate)
            {
                _recordingRateCounter = 1;
            }
            else
            {
                _recordingRateCounter++;
            }
        }
        #endregion
    }
}
