// Stand-in for the desktop GIS host API (ESRI.ArcGIS.esriSystem): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS.esriSystem
{
    public struct WKSPoint
    {
        public double X;
        public double Y;
    }

    public struct WKSPointZ
    {
        public double X;
        public double Y;
        public double Z;
    }

    public interface IClone
    {
        bool IsEqual(IClone other);
    }

    public interface IName
    {
        object Open();
    }

    /// <summary>Creatable like the host's interop type: new UID() makes a UIDClass.</summary>
    [System.Runtime.InteropServices.ComImport, System.Runtime.InteropServices.Guid("4de8bd02-9550-4860-b112-3480ec9455ed"), System.Runtime.InteropServices.CoClass(typeof(UIDClass))]
    public interface UID
    {
        object Value { get; set; }
    }

    public interface IPropertySet
    {
        int Count { get; }
        void SetProperty(string name, object value);
        object GetProperty(string name);
        void GetAllProperties(out object names, out object values);
    }

    /// <summary>Keeps the properties in the order they were first set.</summary>
    public class PropertySetClass : IPropertySet
    {
        private readonly List<KeyValuePair<string, object>> properties = new List<KeyValuePair<string, object>>();

        public int Count { get { return properties.Count; } }

        public void SetProperty(string name, object value)
        {
            int index = properties.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
            if (index < 0)
            {
                properties.Add(new KeyValuePair<string, object>(name, value));
            }
            else
            {
                properties[index] = new KeyValuePair<string, object>(name, value);
            }
        }

        public object GetProperty(string name)
        {
            int index = properties.FindIndex(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase));
            return index < 0 ? null : properties[index].Value;
        }

        public void GetAllProperties(out object names, out object values)
        {
            names = properties.Select(p => (object)p.Key).ToArray();
            values = properties.Select(p => p.Value).ToArray();
        }
    }

    public interface IVariantArray
    {
        int Count { get; }
        object get_Element(int index);
        void Add(object element);
    }

    public class VarArrayClass : IVariantArray
    {
        private readonly List<object> elements = new List<object>();

        public int Count { get { return elements.Count; } }

        public object get_Element(int index) { return elements[index]; }

        public void Add(object element) { elements.Add(element); }
    }

    public interface IFileNames
    {
        void Add(string fileName);
    }

    public class FileNamesClass : FileNames
    {
        public List<string> Names { get; } = new List<string>();

        public void Add(string fileName) { Names.Add(fileName); }
    }
}
