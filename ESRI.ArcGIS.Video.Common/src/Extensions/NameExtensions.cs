using System;
using System.IO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    public static class NameExtensions
    {
        private static readonly ILog log = ApplicationLog.GetLog(typeof(NameExtensions));

        /// <summary>
        /// Opens the named object. A name that cannot be opened, or that opens to another kind of
        /// object, gives false and a null value.
        /// </summary>
        public static bool TryOpen<T>(this IName name, out T value) where T : class
        {
            value = null;
            if (name == null)
            {
                return false;
            }

            try
            {
                value = name.Open() as T;
            }
            catch (Exception ex)
            {
                log.Debug(ex.Message, ex);
            }

            return value != null;
        }

        /// <summary>
        /// Writes a dataset name as bytes: its name, then its workspace's path, factory ProgID and
        /// type, so that FromBinaryArray can set the same name on another name object.
        /// </summary>
        public static byte[] ToBinaryArray(this IName name)
        {
            IDatasetName datasetName = (IDatasetName)name;
            IWorkspaceName workspaceName = datasetName.WorkspaceName;

            using (MemoryStream stream = new MemoryStream())
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(datasetName.Name ?? string.Empty);
                writer.Write(workspaceName != null);
                if (workspaceName != null)
                {
                    writer.Write(workspaceName.PathName ?? string.Empty);
                    writer.Write(workspaceName.WorkspaceFactoryProgID ?? string.Empty);
                    writer.Write((int)workspaceName.Type);
                }
                writer.Flush();
                return stream.ToArray();
            }
        }

        public static void FromBinaryArray(this IName name, byte[] binary)
        {
            IDatasetName datasetName = (IDatasetName)name;

            using (BinaryReader reader = new BinaryReader(new MemoryStream(binary)))
            {
                datasetName.Name = reader.ReadString();
                if (reader.ReadBoolean())
                {
                    datasetName.WorkspaceName = new WorkspaceNameClass
                    {
                        PathName = reader.ReadString(),
                        WorkspaceFactoryProgID = reader.ReadString(),
                        Type = (esriWorkspaceType)reader.ReadInt32()
                    };
                }
            }
        }
    }
}
