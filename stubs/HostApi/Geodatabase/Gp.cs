// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geodatabase): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;

namespace ESRI.ArcGIS.Geodatabase
{
    public interface IGPMessage
    {
        string Description { get; }
        int ErrorCode { get; }
        bool IsError();
        bool IsWarning();
    }

    public interface IGPMessages
    {
        int Count { get; }
        IGPMessage GetMessage(int index);
        void AddMessage(string message);
        void AddError(int errorCode, string message);
        void ReplaceError(int index, int errorCode, string message);
        void ReplaceWarning(int index, string message);
    }

    public class GPMessageClass : IGPMessage
    {
        private readonly bool isError;
        private readonly bool isWarning;

        public GPMessageClass(string description, int errorCode, bool isError, bool isWarning)
        {
            Description = description;
            ErrorCode = errorCode;
            this.isError = isError;
            this.isWarning = isWarning;
        }

        public string Description { get; private set; }
        public int ErrorCode { get; private set; }
        public bool IsError() { return isError; }
        public bool IsWarning() { return isWarning; }
    }

    /// <summary>
    /// The messages of a tool run or validation. As an IGPMessage it reports an error when any of
    /// its messages is one.
    /// </summary>
    public class GPMessagesClass : IGPMessages, IGPMessage
    {
        private readonly List<IGPMessage> messages = new List<IGPMessage>();

        public int Count { get { return messages.Count; } }

        public IGPMessage GetMessage(int index) { return messages[index]; }

        public void AddMessage(string message) { messages.Add(new GPMessageClass(message, 0, false, false)); }

        public void AddError(int errorCode, string message) { messages.Add(new GPMessageClass(message, errorCode, true, false)); }

        public void ReplaceError(int index, int errorCode, string message)
        {
            messages[index] = new GPMessageClass(message, errorCode, true, false);
        }

        public void ReplaceWarning(int index, string message)
        {
            messages[index] = new GPMessageClass(message, 0, false, true);
        }

        public string Description { get { return string.Join("\n", messages.ConvertAll(m => m.Description)); } }
        public int ErrorCode { get { return 0; } }
        public bool IsError() { return messages.Exists(m => m.IsError()); }
        public bool IsWarning() { return messages.Exists(m => m.IsWarning()); }
    }

    public interface IGPDataType { }

    public interface IGPValue
    {
        string GetAsText();
        void SetAsText(string text);
        bool IsEmpty();
        void Empty();
    }

    /// <summary>Keeps a geoprocessing value as the text it was set to.</summary>
    public abstract class GPTextValue : IGPValue
    {
        private string text = string.Empty;

        public string GetAsText() { return text; }
        public void SetAsText(string text) { this.text = text ?? string.Empty; }
        public bool IsEmpty() { return text.Length == 0; }
        public void Empty() { text = string.Empty; }
    }

    public class GPStringTypeClass : IGPDataType { }
    public class GPLongTypeClass : IGPDataType { }
    public class GPDoubleTypeClass : IGPDataType { }
    public class GPBooleanTypeClass : IGPDataType { }
    public class GPMosaicLayerTypeClass : IGPDataType { }
    public class DEWorkspaceTypeClass : IGPDataType { }
    public class DEFeatureClassTypeClass : IGPDataType { }

    public class GPStringClass : GPTextValue
    {
        public string Value { get { return GetAsText(); } set { SetAsText(value); } }
    }

    public class GPDoubleClass : GPTextValue
    {
        public double Value { set { SetAsText(value.ToString()); } }
    }

    public class GPLongClass : GPTextValue { }
    public class GPBooleanClass : GPTextValue { }
    public class GPMosaicLayerClass : GPTextValue { }
    public class DEFeatureClassClass : GPTextValue { }

    public interface IGPDomain { }

    public interface IGPCodedValueDomain : IGPDomain
    {
        void AddStringCode(string value, string name);
    }

    public interface IGPFileDomain : IGPDomain
    {
        void AddType(string type);
    }

    public interface IGPNumericDomain : IGPDomain
    {
        double LowLimit { set; }
        void SetHighLimit(bool inclusive, double highLimit);
    }

    /// <summary>The values a parameter may take, keyed by their text.</summary>
    public class GPCodedValueDomainClass : IGPCodedValueDomain
    {
        public Dictionary<string, string> Codes { get; } = new Dictionary<string, string>();

        public void AddStringCode(string value, string name) { Codes[value] = name; }
    }

    /// <summary>The file extensions a file parameter accepts.</summary>
    public class GPFileDomainClass : IGPFileDomain
    {
        public List<string> Types { get; } = new List<string>();

        public void AddType(string type) { Types.Add(type); }
    }

    public class GPNumericDomainClass : IGPNumericDomain
    {
        public double? Low { get; private set; }
        public double? High { get; private set; }
        public bool HighInclusive { get; private set; }

        public double LowLimit { set { Low = value; } }

        public void SetHighLimit(bool inclusive, double highLimit)
        {
            HighInclusive = inclusive;
            High = highLimit;
        }
    }

    public interface IDEWorkspace3
    {
        string WorkspaceFactoryProgID { get; set; }
        IPropertySet ConnectionProperties { get; set; }
    }

    /// <summary>A workspace value: its path as text, the program id of its factory and its connection properties.</summary>
    public class DEWorkspaceClass : GPTextValue, IDEWorkspace3
    {
        public string WorkspaceFactoryProgID { get; set; }
        public IPropertySet ConnectionProperties { get; set; }
    }

    public interface IWorkspaceEdit
    {
        void StartEditing(bool withUndoRedo);
        void StopEditing(bool saveEdits);
        bool IsBeingEdited();
    }

    public interface IWorkspaceEdit2 : IWorkspaceEdit
    {
        bool IsInEditOperation { get; }
        void StartEditOperation();
        void AbortEditOperation();
        void StopEditOperation();
    }

    public interface ITable
    {
        int RowCount(IQueryFilter queryFilter);
    }

    public interface ITableSort
    {
        ITable Table { get; set; }
        string Fields { get; set; }
        void set_Ascending(string field, bool ascending);
        void Sort(ITrackCancel trackCancel);
        ICursor Rows { get; }
    }

    /// <summary>Orders the rows of a feature class by the listed fields, each ascending unless set otherwise.</summary>
    public class TableSortClass : ITableSort
    {
        private readonly Dictionary<string, bool> ascending = new Dictionary<string, bool>(StringComparer.OrdinalIgnoreCase);

        public ITable Table { get; set; }
        public string Fields { get; set; }
        public ICursor Rows { get; private set; }

        public void set_Ascending(string field, bool ascending) { this.ascending[field] = ascending; }

        public void Sort(ITrackCancel trackCancel)
        {
            // The trackCancel argument is ignored in this stub, so a sort cannot be cancelled,
            // unlike ArcObjects, which checks it while sorting.
            FeatureClassClass table = (FeatureClassClass)Table;
            IEnumerable<RowClass> rows = table.Rows;
            IOrderedEnumerable<RowClass> ordered = null;
            foreach (string field in Fields.Split(',').Select(f => f.Trim()).Reverse())
            {
                int index = table.FindField(field);
                bool up;
                Func<RowClass, object> key = r => r.get_Value(index);
                ordered = !ascending.TryGetValue(field, out up) || up ? rows.OrderBy(key, Comparer<object>.Default) : rows.OrderByDescending(key, Comparer<object>.Default);
                rows = ordered;
            }
            Rows = new FeatureCursorClass(table, rows, false);
        }
    }

    /// <summary>A row of a feature class, or a buffer for one: its values by field index and its shape.</summary>
    public class RowClass : IFeature, IFeatureBuffer
    {
        private readonly FeatureClassClass owner;
        private readonly List<object> values = new List<object>();

        public RowClass(FeatureClassClass owner) { this.owner = owner; }

        public int OID { get; internal set; } = -1;
        public IFields Fields { get { return owner.Fields; } }
        public IGeometry Shape { get; set; }
        /// <summary>
        /// ShapeCopy hands back the same geometry object in this stub, while ArcObjects returns a
        /// copy, so changing it here also changes the row's shape.
        /// </summary>
        public IGeometry ShapeCopy { get { return Shape; } }

        public IList<object> Value
        {
            get
            {
                while (values.Count < Fields.FieldCount) values.Add(null);
                return values;
            }
        }

        public object get_Value(int index)
        {
            CheckIndex(index);
            return index < values.Count ? values[index] : null;
        }

        public void set_Value(int index, object value)
        {
            CheckIndex(index);
            Value[index] = value;
        }

        public void Store() { owner.Add(this); }

        public void Delete() { owner.Remove(this); }

        internal void RemoveValue(int index)
        {
            if (index < values.Count) values.RemoveAt(index);
        }

        private void CheckIndex(int index)
        {
            if (index < 0 || index >= Fields.FieldCount)
            {
                throw new ArgumentOutOfRangeException("index", "No field at index " + index + ".");
            }
        }
    }

    /// <summary>
    /// Walks rows of a feature class, or inserts buffers into it. A buffering insert cursor writes
    /// its rows when flushed.
    /// </summary>
    public class FeatureCursorClass : IFeatureCursor, ICursor
    {
        private readonly FeatureClassClass owner;
        private readonly IEnumerator<RowClass> rows;
        private readonly bool useBuffering;
        private readonly List<RowClass> pending = new List<RowClass>();

        public FeatureCursorClass(FeatureClassClass owner, IEnumerable<RowClass> rows, bool useBuffering)
        {
            this.owner = owner;
            this.rows = rows.ToList().GetEnumerator();
            this.useBuffering = useBuffering;
        }

        public IFields Fields { get { return owner.Fields; } }

        public IFeature NextFeature() { return rows.MoveNext() ? rows.Current : null; }

        public IRow NextRow() { return NextFeature(); }

        public object InsertFeature(IFeatureBuffer buffer)
        {
            RowClass row = new RowClass(owner) { Shape = buffer.Shape };
            for (int i = 0; i < owner.Fields.FieldCount; i++)
            {
                row.set_Value(i, buffer.get_Value(i));
            }
            if (useBuffering)
            {
                pending.Add(row);
                return null;
            }
            owner.Add(row);
            return row.OID;
        }

        public void Flush()
        {
            pending.ForEach(owner.Add);
            pending.Clear();
        }

        public void UpdateFeature(IFeature feature) { ((RowClass)feature).Store(); }
    }
}
