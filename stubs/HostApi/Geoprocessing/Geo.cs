// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geoprocessing): only the members this project calls.
// The geoprocessor keeps its settings and environment values; running a tool needs the host.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.Geoprocessing
{
    public interface IGpEnumList
    {
        void Reset();
        string Next();
    }

    /// <summary>A list of names walked with Next; Next gives an empty string past the end.</summary>
    public class GpEnumListClass : IGpEnumList
    {
        private readonly List<string> names;
        private int position;

        public GpEnumListClass(IEnumerable<string> names)
        {
            this.names = names.ToList();
        }

        public void Reset() { position = 0; }

        public string Next() { return position < names.Count ? names[position++] : string.Empty; }
    }

    public interface IGeoProcessorResult { }

    public interface IGeoProcessor2
    {
        bool AddOutputsToMap { get; set; }
        object GetEnvironmentValue(string name);
        void SetEnvironmentValue(string name, object value);
        IGpEnumList ListEnvironments(string wildCard);
        IGeoProcessorResult Execute(string name, IVariantArray values, ITrackCancel trackCancel);
    }

    public class GeoProcessorClass : IGeoProcessor2
    {
        private readonly Dictionary<string, object> environments = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public bool AddOutputsToMap { get; set; }

        public object GetEnvironmentValue(string name)
        {
            object value;
            return environments.TryGetValue(name, out value) ? value : null;
        }

        public void SetEnvironmentValue(string name, object value)
        {
            environments[name] = value;
        }

        /// <summary>Names of the environments set so far that match the wildcard, where * stands for any text.</summary>
        public IGpEnumList ListEnvironments(string wildCard)
        {
            Regex pattern = new Regex("^" + Regex.Escape(wildCard ?? "*").Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
            return new GpEnumListClass(environments.Keys.Where(k => pattern.IsMatch(k)).OrderBy(k => k));
        }

        public IGeoProcessorResult Execute(string name, IVariantArray values, ITrackCancel trackCancel)
        {
            throw NoEngine.Error("IGeoProcessor2.Execute(" + name + ")");
        }
    }
}
