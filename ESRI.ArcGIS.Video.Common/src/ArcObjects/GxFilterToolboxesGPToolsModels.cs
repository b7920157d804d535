/*
 * Limits a catalog browse dialog to geoprocessing toolboxes and tools. CanDisplayObject lists
 * folders, databases and the toolbox containers needed to reach them. CanChooseObject lets only
 * toolboxes and GP tools be picked, so containers such as toolsets can be opened but not chosen.
 */
using ESRI.ArcGIS.Catalog;

namespace ESRI.ArcGIS.Video.Common.ArcObjects
{
    /// <summary>
    /// Filters results for toolboxes, GP Tools, and Models
    /// That can be used for selectors by using SelectorGxOpenDialogClass code
    /// </summary>
    public class GxFilterToolboxesGPToolsModels : IGxObjectFilter
    {
        #region IGxObjectFilter Members

        bool IGxObjectFilter.CanChooseObject(IGxObject gxObject, ref esriDoubleClickResult result)
        {
            IGxToolbox gxToolbox = gxObject as IGxToolbox;
            // A toolbox itself can be chosen, not only the tools inside it.
            if (gxToolbox != null) { return true; }

            IGxGPTool gxTool = gxObject as IGxGPTool;
            if (gxTool != null) { return true; }

            return false;
        }

        bool IGxObjectFilter.CanDisplayObject(IGxObject gxObject)
        {
            if (gxObject is IGxFolder) { return true; }

            // Databases are listed because they can hold toolboxes.
            if (gxObject is IGxDatabase || gxObject is IGxDatabase2) { return true; }
            if (gxObject is IGxGPTool || gxObject is IGxToolbox || gxObject is IGxToolboxesFolder ||
                gxObject is IGxToolboxesRoot || gxObject is IGxGPToolbox || gxObject is IGxGPToolset)
            {
                return true;
            }

            return false;
        }

        bool IGxObjectFilter.CanSaveObject(IGxObject Location, string newObjectName, ref bool objectAlreadyExists)
        {
            // Saving is allowed for every location and name.
            return true;
        }

        string IGxObjectFilter.Description
        {
            get { return ("Toolboxes, GP Tools, and Models"); }
        }

        string IGxObjectFilter.Name
        {
            get { return ("GxFilterToolboxesGPToolsModels"); }
        }

        #endregion
    }
}
