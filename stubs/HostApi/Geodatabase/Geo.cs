// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geodatabase): only the members this project calls.
// Workspaces, names and fields keep what is set on them or created in them; there is no geodatabase engine.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public enum esriDatasetType
    {
        esriDTAny = 1,
        esriDTContainer = 2,
        esriDTGeo = 3,
        esriDTFeatureDataset = 4,
        esriDTFeatureClass = 5,
        esriDTTable = 10,
        esriDTRasterDataset = 12,
        esriDTRasterBand = 13,
        esriDTMosaicDataset = 26
    }

    public enum esriWorkspaceType
    {
        esriFileSystemWorkspace = 0,
        esriLocalDatabaseWorkspace = 1,
        esriRemoteDatabaseWorkspace = 2
    }

    public enum esriConnectionDBMS
    {
        esriDBMS_Unknown = 0,
        esriDBMS_Oracle = 1,
        esriDBMS_Informix = 2,
        esriDBMS_SQLServer = 3,
        esriDBMS_DB2 = 4,
        esriDBMS_PostgreSQL = 5,
        esriDBMS_Teradata = 6,
        esriDBMS_Netezza = 7
    }

    public enum esriFieldType
    {
        esriFieldTypeSmallInteger = 0,
        esriFieldTypeInteger = 1,
        esriFieldTypeSingle = 2,
        esriFieldTypeDouble = 3,
        esriFieldTypeString = 4,
        esriFieldTypeDate = 5,
        esriFieldTypeOID = 6,
        esriFieldTypeGeometry = 7,
        esriFieldTypeBlob = 8,
        esriFieldTypeRaster = 9,
        esriFieldTypeGUID = 10,
        esriFieldTypeGlobalID = 11,
        esriFieldTypeXML = 12
    }

    public enum esriFieldNameErrorType
    {
        esriNoFieldError = 0,
        esriSQLReservedWord = 1,
        esriDuplicatedFieldName = 2,
        esriInvalidCharacter = 3,
        esriInvalidFieldNameLength = 4
    }

    public enum esriFeatureType
    {
        esriFTSimple = 1
    }

    public enum esriSchemaLock
    {
        esriSharedSchemaLock = 1,
        esriExclusiveSchemaLock = 2
    }

    public interface IWorkspaceName
    {
        string PathName { get; set; }
        esriWorkspaceType Type { get; }
        string WorkspaceFactoryProgID { get; set; }
    }

    public class WorkspaceNameClass : IWorkspaceName, IName
    {
        public string PathName { get; set; }

        public esriWorkspaceType Type { get; set; }

        public string WorkspaceFactoryProgID { get; set; }

        public IWorkspaceFactory WorkspaceFactory { get; set; }

        /// <summary>Opens through its factory, or else through the stand-in factory that its factory ProgID names.</summary>
        public object Open()
        {
            return (WorkspaceFactory ?? CreateFactory(WorkspaceFactoryProgID)).OpenFromFile(PathName, 0);
        }

        private static IWorkspaceFactory CreateFactory(string progID)
        {
            switch (progID)
            {
                case "esriDataSourcesGDB.FileGDBWorkspaceFactory": return new DataSourcesGDB.FileGDBWorkspaceFactoryClass();
                case "esriDataSourcesGDB.SdeWorkspaceFactory": return new DataSourcesGDB.SdeWorkspaceFactoryClass();
                // Only these two ProgIDs give a factory here and any other throws, whereas the
                // host creates whatever factory the ProgID names.
                default: throw NoEngine.Error("IName.Open (workspace name without a factory)");
            }
        }
    }

    public interface IDatasetName
    {
        string Name { get; set; }
        esriDatasetType Type { get; }
        IWorkspaceName WorkspaceName { get; set; }
    }

    public interface IFeatureClassName : IDatasetName
    {
        esriGeometryType ShapeType { get; set; }
        string ShapeFieldName { get; set; }
        esriFeatureType FeatureType { get; set; }
    }

    /// <summary>A feature class name: keeps its name, workspace name and shape type. It opens from its workspace name's workspace.</summary>
    public class FeatureClassNameClass : IFeatureClassName, IName
    {
        public string Name { get; set; }
        public esriDatasetType Type { get { return esriDatasetType.esriDTFeatureClass; } }
        public IWorkspaceName WorkspaceName { get; set; }
        public esriGeometryType ShapeType { get; set; }
        public string ShapeFieldName { get; set; }
        public esriFeatureType FeatureType { get; set; }

        public object Open()
        {
            return ((IFeatureWorkspace)((IName)WorkspaceName).Open()).OpenFeatureClass(Name);
        }
    }

    public interface IEnumDatasetName
    {
        void Reset();
        IDatasetName Next();
    }

    /// <summary>A list of dataset names walked with Next; Next gives null past the end.</summary>
    public class EnumDatasetNameClass : IEnumDatasetName
    {
        private readonly List<IDatasetName> names;
        private int position;

        public EnumDatasetNameClass(IEnumerable<IDatasetName> names)
        {
            this.names = names.ToList();
        }

        public void Reset() { position = 0; }

        public IDatasetName Next() { return position < names.Count ? names[position++] : null; }
    }

    public interface IDataset
    {
        string Name { get; }
        IName FullName { get; }
        esriDatasetType Type { get; }
        IWorkspace Workspace { get; }
        bool CanDelete();
        void Delete();
    }

    public interface IWorkspace
    {
        string PathName { get; }
        esriWorkspaceType Type { get; }
        IEnumDataset get_Datasets(esriDatasetType datasetType);
        IEnumDatasetName get_DatasetNames(esriDatasetType datasetType);
        IWorkspaceFactory WorkspaceFactory { get; }
        bool Exists();
    }

    public interface IWorkspace2
    {
        bool get_NameExists(esriDatasetType type, string name);
    }

    public interface IFeatureWorkspace
    {
        IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword);
        IFeatureClass OpenFeatureClass(string name);
    }

    public interface IDatabaseConnectionInfo2
    {
        esriConnectionDBMS ConnectionDBMS { get; }
    }

    public interface IWorkspaceFactory
    {
        IWorkspace OpenFromFile(string fileName, int hWnd);
        IWorkspace Open(IPropertySet connectionProperties, int hWnd);
        IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd);
        bool ContainsWorkspace(string parentDirectory, IFileNames fileNames);
        bool IsWorkspace(string fileName);
        esriWorkspaceType WorkspaceType { get; }
    }

    public interface IGeometryDef
    {
        esriGeometryType GeometryType { get; }
        ISpatialReference SpatialReference { get; }
    }

    public class GeometryDefClass : IGeometryDef, IGeometryDefEdit
    {
        public esriGeometryType GeometryType { get; set; }
        public ISpatialReference SpatialReference { get; set; }
        public esriGeometryType GeometryType_2 { set { GeometryType = value; } }
        public ISpatialReference SpatialReference_2 { set { SpatialReference = value; } }
    }

    public interface IField
    {
        string Name { get; }
        string AliasName { get; }
        esriFieldType Type { get; }
        int Length { get; }
        IGeometryDef GeometryDef { get; }
        bool CheckValue(object value);
    }

    public interface IFieldEdit : IField
    {
        new string Name { get; set; }
        string Name_2 { set; }
        string AliasName_2 { set; }
        esriFieldType Type_2 { set; }
        int Length_2 { set; }
        IGeometryDef GeometryDef_2 { set; }
        bool Editable_2 { set; }
        object DefaultValue_2 { set; }
    }

    public class FieldClass : IFieldEdit2
    {
        public string Name { get; set; }
        public string AliasName { get; set; }
        public esriFieldType Type { get; set; }
        public int Length { get; set; }
        public IGeometryDef GeometryDef { get; set; }
        public string Name_2 { set { Name = value; } }
        public string AliasName_2 { set { AliasName = value; } }
        public esriFieldType Type_2 { set { Type = value; } }
        public int Length_2 { set { Length = value; } }
        public IGeometryDef GeometryDef_2 { set { GeometryDef = value; } }
        public bool Editable { get; set; }
        public object DefaultValue { get; set; }
        public bool Editable_2 { set { Editable = value; } }
        public object DefaultValue_2 { set { DefaultValue = value; } }
        /// <summary>A value fits a field when it is null or of the field's kind; text must fit the length.</summary>
        public bool CheckValue(object value)
        {
            if (value == null || value is DBNull) return true;
            switch (Type)
            {
                case esriFieldType.esriFieldTypeDate: return value is DateTime;
                case esriFieldType.esriFieldTypeString: return value is string && (Length <= 0 || ((string)value).Length <= Length);
                case esriFieldType.esriFieldTypeDouble:
                case esriFieldType.esriFieldTypeSingle:
                case esriFieldType.esriFieldTypeInteger:
                case esriFieldType.esriFieldTypeSmallInteger: return value is IConvertible && !(value is string) && !(value is DateTime);
                default: return true;
            }
        }

        public void IFieldEdit2_set_Name(string name) { Name = name; }
        public void IFieldEdit2_set_AliasName(string aliasName) { AliasName = aliasName; }
        public void IFieldEdit2_set_Type(esriFieldType type) { Type = type; }
        public void IFieldEdit2_set_Length(int length) { Length = length; }
    }

    public class Field : FieldClass { }

    public interface IFields
    {
        int FieldCount { get; }
        IList<IField> Field { get; }
        IField get_Field(int index);
        int FindField(string name);
    }

    public interface IFieldsEdit : IFields
    {
        void AddField(IField field);
    }

    /// <summary>Keeps its fields in the order they were added; names are found without regard to case.</summary>
    public class FieldsClass : IFieldsEdit
    {
        private readonly List<IField> fields = new List<IField>();

        public int FieldCount { get { return fields.Count; } }

        public IList<IField> Field { get { return fields; } }

        public IField get_Field(int index) { return fields[index]; }

        public int FindField(string name)
        {
            return fields.FindIndex(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public void AddField(IField field) { fields.Add(field); }
    }

    public interface IFieldError
    {
        int FieldIndex { get; }
        esriFieldNameErrorType FieldError { get; }
    }

    public interface IEnumFieldError
    {
        void Reset();
        IFieldError Next();
    }

    public class FieldErrorClass : IFieldError
    {
        public int FieldIndex { get; set; }
        public esriFieldNameErrorType FieldError { get; set; }
    }

    public class EnumFieldErrorClass : IEnumFieldError
    {
        private readonly List<IFieldError> errors = new List<IFieldError>();
        private int position;

        public void Add(IFieldError error) { errors.Add(error); }

        public int Count { get { return errors.Count; } }

        public void Reset() { position = 0; }

        public IFieldError Next() { return position < errors.Count ? errors[position++] : null; }
    }

    public interface IFieldChecker
    {
        IWorkspace ValidateWorkspace { get; set; }
        void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields);
        int ValidateTableName(string tableName, out string fixedName);
    }

    /// <summary>
    /// Checks field names the way a file geodatabase names them: letters, digits and underscores,
    /// at most 160 characters, each name once (ignoring case). The fixed fields are the given fields.
    /// </summary>
    public class FieldChecker : IFieldChecker
    {
        /// <summary>
        /// The host limits file geodatabase field names to 64 characters and only table names to
        /// 160; here both field and table names use 160.
        /// </summary>
        public const int MaximumNameLength = 160;

        public IWorkspace ValidateWorkspace { get; set; }

        public void Validate(IFields fields, out IEnumFieldError error, out IFields fixedFields)
        {
            EnumFieldErrorClass errors = new EnumFieldErrorClass();
            FieldsClass copy = new FieldsClass();
            HashSet<string> seen = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < fields.FieldCount; i++)
            {
                IField field = fields.get_Field(i);
                // The same field objects go into the fixed fields unrenamed, where the host's
                // checker hands back copies with invalid names corrected.
                copy.AddField(field);
                esriFieldNameErrorType found = Check(field.Name ?? string.Empty, seen);
                if (found != esriFieldNameErrorType.esriNoFieldError)
                {
                    errors.Add(new FieldErrorClass { FieldIndex = i, FieldError = found });
                }
            }
            error = errors.Count > 0 ? errors : null;
            fixedFields = copy;
        }

        /// <summary>Returns the error type found (0 when none); the name is passed back unchanged.</summary>
        public int ValidateTableName(string tableName, out string fixedName)
        {
            fixedName = tableName;
            // The host's checker passes back a corrected name in fixedName; this one never changes
            // it.
            return (int)Check(tableName ?? string.Empty, new HashSet<string>());
        }

        private static esriFieldNameErrorType Check(string name, HashSet<string> seen)
        {
            if (!seen.Add(name))
            {
                return esriFieldNameErrorType.esriDuplicatedFieldName;
            }
            // A name that starts with a digit, or a reserved word, passes here, while the host
            // rejects field names that do not start with a letter.
            if (name.Any(c => !(char.IsLetterOrDigit(c) || c == '_')))
            {
                return esriFieldNameErrorType.esriInvalidCharacter;
            }
            if (name.Length > MaximumNameLength)
            {
                return esriFieldNameErrorType.esriInvalidFieldNameLength;
            }
            return esriFieldNameErrorType.esriNoFieldError;
        }
    }

    public interface ISchemaLock
    {
        void ChangeSchemaLock(esriSchemaLock schemaLock);
    }

    public interface IRow
    {
        int OID { get; }
        IFields Fields { get; }
        void Store();
        void Delete();
        IList<object> Value { get; }
        object get_Value(int index);
        void set_Value(int index, object value);
    }

    public interface IFeature : IRow
    {
        IGeometry Shape { get; set; }
        IGeometry ShapeCopy { get; }
    }

    public interface ICursor
    {
        IFields Fields { get; }
        IRow NextRow();
    }

    public interface IFeatureCursor
    {
        IFeature NextFeature();
        object InsertFeature(IFeatureBuffer buffer);
        void Flush();
        void UpdateFeature(IFeature feature);
    }

    public interface IQueryFilter
    {
        string WhereClause { get; set; }
    }

    public class QueryFilterClass : IQueryFilter
    {
        public string WhereClause { get; set; }
    }

    public interface IObjectClass
    {
        IFields Fields { get; }
    }

    public interface IFeatureClass : IObjectClass
    {
        esriGeometryType ShapeType { get; }
        string AliasName { get; }
        string OIDFieldName { get; }
        IFeatureBuffer CreateFeatureBuffer();
        IFeatureCursor Insert(bool useBuffering);
        IFeatureCursor Search(IQueryFilter filter, bool recycling);
        IFeatureCursor Update(IQueryFilter filter, bool recycling);
        IFeature CreateFeature();
        IFeature GetFeature(int id);
        int FindField(string name);
        void AddField(IField field);
        void DeleteField(IField field);
    }

    public interface IGeoDataset2 : IGeoDataset
    {
        IEnvelope NativeExtent { get; }
        IGeodataXform GeodataXform { get; }
    }

    public interface IGeoDatasetSchemaEdit2
    {
        void AlterGeodataXform(IGeodataXform xform);
    }

    /// <summary>
    /// A workspace at a path. It keeps the feature classes created in it (their names, fields and
    /// shape fields, no features); the host's factories hand out one instance per path, so a later
    /// open sees them.
    /// </summary>
    public class WorkspaceClass : IWorkspace, IWorkspace2, IFeatureWorkspace, IWorkspaceEdit2
    {
        private bool editing;

        private readonly List<FeatureClassClass> featureClasses = new List<FeatureClassClass>();

        public WorkspaceClass(string pathName, esriWorkspaceType type)
        {
            PathName = pathName;
            Type = type;
        }

        public string PathName { get; private set; }

        public esriWorkspaceType Type { get; private set; }

        public IWorkspaceFactory WorkspaceFactory { get; set; }

        public bool Exists() { return System.IO.Directory.Exists(PathName); }

        public void StartEditing(bool withUndoRedo) { editing = true; }

        public void StopEditing(bool saveEdits) { editing = false; }

        public bool IsBeingEdited() { return editing; }

        public bool IsInEditOperation { get; private set; }

        public void StartEditOperation() { IsInEditOperation = true; }

        public void AbortEditOperation() { IsInEditOperation = false; }

        public void StopEditOperation() { IsInEditOperation = false; }

        public IEnumDataset get_Datasets(esriDatasetType datasetType)
        {
            // This always throws, where the host enumerates the workspace's datasets.
            throw NoEngine.Error("IWorkspace.get_Datasets");
        }

        public IEnumDatasetName get_DatasetNames(esriDatasetType datasetType)
        {
            IWorkspaceName workspaceName = new WorkspaceNameClass { PathName = PathName, Type = Type };
            // Only a request for feature classes gives names here, so esriDTAny gives none; the
            // host lists every dataset for it.
            return new EnumDatasetNameClass(featureClasses.Where(f => datasetType == esriDatasetType.esriDTFeatureClass)
                .Select(f => (IDatasetName)new FeatureClassNameClass { Name = f.AliasName, WorkspaceName = workspaceName, ShapeType = f.ShapeType }));
        }

        public bool get_NameExists(esriDatasetType type, string name)
        {
            return type == esriDatasetType.esriDTFeatureClass
                && featureClasses.Exists(f => string.Equals(f.AliasName, name, StringComparison.OrdinalIgnoreCase));
        }

        public IFeatureClass CreateFeatureClass(string name, IFields fields, UID clsid, UID extClsid, esriFeatureType featureType, string shapeFieldName, string configKeyword)
        {
            if (get_NameExists(esriDatasetType.esriDTFeatureClass, name))
            {
                throw new ArgumentException("A feature class named " + name + " already exists in " + PathName);
            }
            FeatureClassClass featureClass = new FeatureClassClass(name, fields, shapeFieldName);
            featureClasses.Add(featureClass);
            return featureClass;
        }

        public IFeatureClass OpenFeatureClass(string name)
        {
            FeatureClassClass featureClass = featureClasses.Find(f => string.Equals(f.AliasName, name, StringComparison.OrdinalIgnoreCase));
            if (featureClass == null)
            {
                throw new ArgumentException("No feature class named " + name + " in " + PathName);
            }
            return featureClass;
        }
    }

    /// <summary>A feature class as created in a workspace: its name, fields and shape field, and the features stored in it.</summary>
    public class FeatureClassClass : IFeatureClass, ISchemaLock, ITable
    {
        private readonly FieldsClass fields = new FieldsClass();
        private readonly List<RowClass> rows = new List<RowClass>();
        private int lastOID;

        public FeatureClassClass(string name, IFields fields, string shapeFieldName)
        {
            AliasName = name;
            ShapeFieldName = shapeFieldName;
            for (int i = 0; fields != null && i < fields.FieldCount; i++)
            {
                this.fields.AddField(fields.get_Field(i));
            }
        }

        public string AliasName { get; private set; }

        public IFields Fields { get { return fields; } }

        public string ShapeFieldName { get; private set; }

        public esriGeometryType ShapeType
        {
            get
            {
                int index = fields.FindField(ShapeFieldName);
                IGeometryDef geometryDef = index < 0 ? null : fields.get_Field(index).GeometryDef;
                return geometryDef == null ? esriGeometryType.esriGeometryNull : geometryDef.GeometryType;
            }
        }

        public esriSchemaLock SchemaLock { get; private set; } = esriSchemaLock.esriSharedSchemaLock;

        public string OIDFieldName
        {
            get
            {
                IField oid = fields.Field.FirstOrDefault(f => f.Type == esriFieldType.esriFieldTypeOID);
                return oid == null ? null : oid.Name;
            }
        }

        public IEnumerable<RowClass> Rows { get { return rows; } }

        public IFeatureBuffer CreateFeatureBuffer() { return new RowClass(this); }

        public IFeatureCursor Insert(bool useBuffering) { return new FeatureCursorClass(this, new RowClass[0], useBuffering); }

        public IFeatureCursor Search(IQueryFilter filter, bool recycling)
        {
            // A where clause is never evaluated here and throws, while the host filters rows by
            // it.
            if (filter != null && !string.IsNullOrEmpty(filter.WhereClause))
            {
                throw NoEngine.Error("IFeatureClass.Search (where clause)");
            }
            ISpatialFilter spatialFilter = filter as ISpatialFilter;
            if (spatialFilter != null && spatialFilter.Geometry != null)
            {
                return new FeatureCursorClass(this, rows.Where(r => SpatialFilter.Matches(spatialFilter, r.Shape)), false);
            }
            return new FeatureCursorClass(this, rows, false);
        }

        public IFeatureCursor Update(IQueryFilter filter, bool recycling) { return Search(filter, recycling); }

        public IFeature CreateFeature()
        {
            RowClass row = new RowClass(this);
            Add(row);
            return row;
        }

        public IFeature GetFeature(int id)
        {
            RowClass row = rows.Find(r => r.OID == id);
            if (row == null)
            {
                throw new ArgumentException("No feature with OID " + id + " in " + AliasName);
            }
            return row;
        }

        public int FindField(string name) { return fields.FindField(name); }

        public int RowCount(IQueryFilter queryFilter)
        {
            Search(queryFilter, false);
            // Every stored row is counted even when a spatial filter is given, while the host
            // counts only the matching rows.
            return rows.Count;
        }

        /// <summary>Stores a new row under the next object id, which is also written to the OID field.</summary>
        internal void Add(RowClass row)
        {
            if (rows.Contains(row))
            {
                return;
            }
            row.OID = ++lastOID;
            int oidField = fields.FindField(OIDFieldName);
            if (oidField >= 0)
            {
                row.set_Value(oidField, row.OID);
            }
            rows.Add(row);
        }

        internal void Remove(RowClass row) { rows.Remove(row); }

        public void DeleteField(IField field)
        {
            int index = fields.FindField(field.Name);
            if (index >= 0)
            {
                fields.Field.RemoveAt(index);
                rows.ForEach(r => r.RemoveValue(index));
            }
        }

        public void AddField(IField field)
        {
            if (SchemaLock != esriSchemaLock.esriExclusiveSchemaLock)
            {
                throw new InvalidOperationException("Adding a field needs an exclusive schema lock.");
            }
            fields.AddField(field);
        }

        public void ChangeSchemaLock(esriSchemaLock schemaLock) { SchemaLock = schemaLock; }
    }
}
