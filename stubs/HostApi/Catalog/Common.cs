// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Catalog): only the members this project calls.
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Catalog
{
  public enum esriDoubleClickResult
  {
    esriDCRDefault = 0,
    esriDCRChooseAndDismiss = 1,
    esriDCRShowChildren = 2
  }

  public interface IGxObject
  {
    string Name { get; }
    string FullName { get; }
    string BaseName { get; }
    string Category { get; }
    bool IsValid { get; }
    void Refresh();
  }

  public interface IEnumGxObject
  {
    void Reset();
    IGxObject Next();
  }

  public interface IGxObjectFilter
  {
    string Name { get; }
    string Description { get; }
    bool CanChooseObject(IGxObject @object, ref esriDoubleClickResult result);
    bool CanDisplayObject(IGxObject @object);
    bool CanSaveObject(IGxObject location, string newObjectName, ref bool objectAlreadyExists);
  }

  public interface IGxFolder
  {
  }

  public interface GxFolder : IGxObject, IGxFolder
  {
  }

  public interface IGxDataset
  {
    esriDatasetType Type { get; }
    IDataset Dataset { get; }
    IDatasetName DatasetName { get; }
  }

  /// <summary>
  /// Empty in this stub. The host's IGxDatabase has members, such as Workspace.
  /// </summary>
  public interface IGxDatabase
  {
  }

  public interface IGxDatabase2
  {
  }

  public interface IGxCatalogDefaultDatabase
  {
    IWorkspaceName DefaultDatabaseName { get; set; }
    IWorkspaceName DefaultDatabaseNameNoValidate { get; }
  }

  public interface IGxToolbox
  {
  }

  public interface IGxGPTool
  {
    ESRI.ArcGIS.Geoprocessing.IGPTool Tool { get; }
  }

  public interface IGxToolboxesFolder
  {
  }

  public interface IGxToolboxesRoot
  {
  }

  public interface IGxGPToolbox
  {
  }

  public interface IGxGPToolset
  {
  }
}
