namespace ESRI.ArcGIS.Video.Tests
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using AvDLL;
    using ESRI.ArcGIS.esriSystem;
    using ESRI.ArcGIS.Geodatabase;
    using ESRI.ArcGIS.Geoprocessing;
    using ESRI.ArcGIS.Video.Geoprocessing;

    /// <summary>The host's side of a tool run, and the way in behind the engine's licence check.</summary>
    internal static class GpHost
    {
        public static string Folder(string name = "run")
        {
            return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "gp-" + Guid.NewGuid().ToString("N").Substring(0, 8), name)).FullName;
        }

        public static string File(string folder, string name, string text = "")
        {
            string path = Path.Combine(folder, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>Input files and values that each tool's required parameters need.</summary>
        public static string[] Required(string tool, string folder)
        {
            string video = File(folder, "clip 1.mp4");
            string gdb = Directory.CreateDirectory(Path.Combine(folder, "out.gdb")).FullName;
            switch (tool)
            {
                case "ExtractMetadataFromVideo": return new[] { video, gdb };
                case "MosaicVideo": return new[] { video, gdb, folder, "PNG" };
                case "ExtractVideoExtent": return new[] { video, gdb + "\\extent" };
                case "VideoMultiplexer": return new[] { video, File(folder, "klv.csv"), Path.Combine(folder, "out.ts") };
                case "MosaicVideoFrames": return new[] { folder, gdb, "NITF" };
                default: return new[] { video, folder, "60" };
            }
        }

        public static string[] With(string[] values, int index, string value)
        {
            string[] changed = values.Concat(new string[Math.Max(0, index + 1 - values.Length)]).ToArray();
            changed[index] = value;
            return changed;
        }

        public static IGPFunction Tool(string name)
        {
            return new VideoFunctionFactory().GetFunction(name);
        }

        /// <summary>The tool's own parameters with values set as the host's dialog sets them; null leaves one empty.</summary>
        public static IArray Parameters(IGPFunction tool, params string[] values)
        {
            IArray parameters = tool.ParameterInfo;
            for (int i = 0; i < values.Length; i++)
            {
                IGPValue value = ((IGPParameter)parameters.get_Element(i)).Value;
                if (values[i] != null) value.SetAsText(values[i]);
                if (value is IDEWorkspace3) ((IDEWorkspace3)value).WorkspaceFactoryProgID = "esriDataSourcesGDB.FileGDBWorkspaceFactory";
            }
            return parameters;
        }

        public static string Text(IArray parameters, int index)
        {
            return ((IGPParameter)parameters.get_Element(index)).Value.GetAsText();
        }

        public static List<string> Lines(IGPMessages messages)
        {
            return Enumerable.Range(0, messages.Count).Select(messages.GetMessage)
                .Select(m => (m.IsError() ? "ERROR " : m.IsWarning() ? "WARNING " : "") + m.Description).ToList();
        }

        public static List<string> Validate(IGPFunction tool, IArray parameters, bool updateValues = true)
        {
            return Lines(tool.Validate(parameters, updateValues, null));
        }

        public static List<string> Execute(IGPFunction tool, IArray parameters)
        {
            GPMessagesClass messages = new GPMessagesClass();
            tool.Execute(parameters, new CancelTrackerClass(), null, messages);
            return Lines(messages);
        }

        /// <summary>Calls a member of the tool that only runs once the engine has loaded the video.</summary>
        public static object Call(object target, string method, params object[] args)
        {
            return target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Static).Invoke(target, args);
        }

        public static object Get(object target, string field)
        {
            return target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
        }

        public static void Set(object target, string field, object value)
        {
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }

        /// <summary>One decoded KLV packet as the engine's metadata callback hands it over.</summary>
        public static MetaData[] Packet(int second, double latitude)
        {
            return new[]
            {
                new MetaData { Identifier = MetaDataUID.UID_UNIX_TIME_STAMP, Description = "UNIX Time Stamp", Value = new DateTime(2015, 3, 4, 9, 7, second, 120) },
                new MetaData { Identifier = MetaDataUID.UID_MISSION_ID, Description = "Mission ID", Value = "M-7" },
                new MetaData { Identifier = MetaDataUID.UID_SENSOR_LATITUDE, Description = "Sensor Latitude", Value = latitude },
                new MetaData { Identifier = MetaDataUID.UID_SENSOR_LONGITUDE, Description = "Sensor Longitude", Value = -117.2 },
                new MetaData { Identifier = MetaDataUID.UID_SENSOR_TRUE_ALTITUDE, Description = "Sensor True Altitude", Value = 1500.0 },
                new MetaData { Identifier = MetaDataUID.UID_FRAME_CENTER_LATITUDE, Description = "Frame Center Latitude", Value = latitude + 0.01 },
                new MetaData { Identifier = MetaDataUID.UID_FRAME_CENTER_LONGITUDE, Description = "Frame Center Longitude", Value = -117.19 },
                new MetaData { Identifier = MetaDataUID.UID_CORNER_LATITUDE_POINT_1, Description = "Offset Corner Latitude Point 1", Value = 0.01 },
                new MetaData { Identifier = MetaDataUID.UID_CORNER_LONGITUDE_POINT_1, Description = "Offset Corner Longitude Point 1", Value = -0.01 },
                new MetaData { Identifier = MetaDataUID.UID_CORNER_LATITUDE_POINT_2, Description = "Offset Corner Latitude Point 2", Value = 0.01 },
                new MetaData { Identifier = MetaDataUID.UID_CORNER_LONGITUDE_POINT_2, Description = "Offset Corner Longitude Point 2", Value = 0.01 },
                new MetaData { Identifier = MetaDataUID.UID_CORNER_LATITUDE_POINT_3, Description = "Offset Corner Latitude Point 3", Value = -0.01 },
                new MetaData { Identifier = MetaDataUID.UID_CORNER_LONGITUDE_POINT_3, Description = "Offset Corner Longitude Point 3", Value = 0.01 },
                new MetaData { Identifier = MetaDataUID.UID_CORNER_LATITUDE_POINT_4, Description = "Offset Corner Latitude Point 4", Value = -0.01 },
                new MetaData { Identifier = MetaDataUID.UID_CORNER_LONGITUDE_POINT_4, Description = "Offset Corner Longitude Point 4", Value = -0.01 },
            };
        }
    }
}
