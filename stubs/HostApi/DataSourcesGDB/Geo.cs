// Stand-in for the desktop GIS host API (ESRI.ArcGIS.DataSourcesGDB): only the members this project calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.DataSourcesGDB
{
    /// <summary>
    /// File geodatabases are folders whose names end in ".gdb". The factory creates and finds such
    /// folders and hands out one workspace per folder; it reads and writes no geodatabase content.
    /// </summary>
    public class FileGDBWorkspaceFactoryClass : IWorkspaceFactory
    {
        private static readonly Dictionary<string, WorkspaceClass> workspaces = new Dictionary<string, WorkspaceClass>(StringComparer.OrdinalIgnoreCase);

        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            string path = Path.Combine(parentDirectory, name.EndsWith(".gdb", StringComparison.OrdinalIgnoreCase) ? name : name + ".gdb");
            if (Directory.Exists(path))
            {
                throw new IOException("A file geodatabase already exists at " + path);
            }
            Directory.CreateDirectory(path);
            return new WorkspaceNameClass { PathName = path, Type = esriWorkspaceType.esriLocalDatabaseWorkspace, WorkspaceFactoryProgID = "esriDataSourcesGDB.FileGDBWorkspaceFactory", WorkspaceFactory = this };
        }

        public IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            if (!IsFileGdb(fileName))
            {
                throw new IOException("No file geodatabase at " + fileName);
            }
            string key = Path.GetFullPath(fileName);
            lock (workspaces)
            {
                WorkspaceClass workspace;
                if (!workspaces.TryGetValue(key, out workspace))
                {
                    workspace = new WorkspaceClass(fileName, esriWorkspaceType.esriLocalDatabaseWorkspace) { WorkspaceFactory = this };
                    workspaces.Add(key, workspace);
                }
                return workspace;
            }
        }

        /// <summary>
        /// Throws in this stub. The host's file geodatabase factory can open a geodatabase from
        /// connection properties.
        /// </summary>
        public IWorkspace Open(IPropertySet connectionProperties, int hWnd)
        {
            throw NoEngine.Error("FileGDBWorkspaceFactory.Open (connection properties)");
        }

        public bool ContainsWorkspace(string parentDirectory, IFileNames fileNames)
        {
            FileNamesClass names = fileNames as FileNamesClass;
            return names != null && names.Names.Any(IsFileGdb);
        }

        public bool IsWorkspace(string fileName)
        {
            return IsFileGdb(fileName);
        }

        public esriWorkspaceType WorkspaceType { get { return esriWorkspaceType.esriLocalDatabaseWorkspace; } }

        private static bool IsFileGdb(string path)
        {
            return !string.IsNullOrEmpty(path) && path.TrimEnd('\\', '/').EndsWith(".gdb", StringComparison.OrdinalIgnoreCase) && Directory.Exists(path);
        }
    }

    /// <summary>Enterprise geodatabases need a database connection, which the stand-in cannot make.</summary>
    public class SdeWorkspaceFactoryClass : IWorkspaceFactory
    {
        public IWorkspaceName Create(string parentDirectory, string name, IPropertySet connectionProperties, int hWnd)
        {
            throw NoEngine.Error("SdeWorkspaceFactory.Create");
        }

        public IWorkspace OpenFromFile(string fileName, int hWnd)
        {
            throw NoEngine.Error("SdeWorkspaceFactory.OpenFromFile");
        }

        public IWorkspace Open(IPropertySet connectionProperties, int hWnd)
        {
            throw NoEngine.Error("SdeWorkspaceFactory.Open");
        }

        public bool ContainsWorkspace(string parentDirectory, IFileNames fileNames)
        {
            return false;
        }

        public bool IsWorkspace(string fileName)
        {
            return false;
        }

        public esriWorkspaceType WorkspaceType { get { return esriWorkspaceType.esriRemoteDatabaseWorkspace; } }
    }
}
