// Stand-in for the desktop GIS host API (ESRI.ArcGIS.GeoprocessingUI): only the members this project calls.
// A tool helper keeps the tool it is given; its dialog needs the host's user interface.
using System;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Geoprocessing;

namespace ESRI.ArcGIS.GeoprocessingUI
{
    public interface IArcToolbox
    {
        IGPTool GetToolbyNameString(string toolName);
    }

    public interface IArcToolboxExtension
    {
        IArcToolbox ArcToolbox { get; }
    }

    public interface IGPToolCommandHelper2
    {
        void SetTool(IGPTool tool);
        void SetToolByName(string toolboxPath, string toolName);
        void InvokeModal(int hWnd, IArray parameters, out bool result, out IGPMessages messages);
    }

    public class GPToolCommandHelper : IGPToolCommandHelper2
    {
        public IGPTool Tool { get; private set; }
        public string ToolboxPath { get; private set; }
        public string ToolName { get; private set; }

        public void SetTool(IGPTool tool) { Tool = tool; }

        public void SetToolByName(string toolboxPath, string toolName)
        {
            ToolboxPath = toolboxPath;
            ToolName = toolName;
        }

        public void InvokeModal(int hWnd, IArray parameters, out bool result, out IGPMessages messages)
        {
            throw new NotSupportedException("The tool dialog needs the host's user interface.");
        }
    }
}
