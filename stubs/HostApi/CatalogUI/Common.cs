// Stand-in for the desktop GIS host API (ESRI.ArcGIS.CatalogUI): only the members this project calls.
// The dialogs keep what is set on them; showing them needs the host's user interface.
using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Catalog;

namespace ESRI.ArcGIS.CatalogUI
{
  public interface IGxFileFilter
  {
    int FileTypeCount { get; }
    void GetFileType(int index, out string extension, out string description, out string bitmapPath, out int smallBitmap, out int largeBitmap);
    int FindFileType(string extension);
    void AddFileType(string extension, string description, string bitmapPath);
    void DeleteFileType(int index);
  }

  public interface IGxObjectFilterCollection
  {
    void AddFilter(IGxObjectFilter filter, bool defaultFilter);
    void RemoveAllFilters();
  }

  public interface IGxDialog
  {
    string Title { get; set; }
    string Name { get; set; }
    string ButtonCaption { get; set; }
    bool AllowMultiSelect { get; set; }
    bool RememberLocation { get; set; }
    IGxObjectFilter ObjectFilter { get; set; }
    IGxObject FinalLocation { get; }
    bool ReplacingObject { get; }
    bool DoModalOpen(int parentWindow, out IEnumGxObject selection);
    bool DoModalSave(int parentWindow);
  }

  public class GxDialogClass : IGxDialog, IGxObjectFilterCollection
  {
    private readonly List<IGxObjectFilter> filters = new List<IGxObjectFilter>();

    public string Title { get; set; }
    public string Name { get; set; }
    public string ButtonCaption { get; set; }
    public bool AllowMultiSelect { get; set; }
    public bool RememberLocation { get; set; }
    public IGxObjectFilter ObjectFilter { get; set; }
    public IGxObject FinalLocation { get; set; }
    public bool ReplacingObject { get; set; }
    public IList<IGxObjectFilter> Filters { get { return filters; } }

    public void AddFilter(IGxObjectFilter filter, bool defaultFilter)
    {
      filters.Add(filter);
      if (defaultFilter || ObjectFilter == null)
      {
        ObjectFilter = filter;
      }
    }

    public void RemoveAllFilters()
    {
      filters.Clear();
      ObjectFilter = null;
    }

    /// <summary>
    /// Both modal calls throw in this stub. In the host they show the catalog dialog and return
    /// whether the user confirmed.
    /// </summary>
    public bool DoModalOpen(int parentWindow, out IEnumGxObject selection)
    {
      throw new NotSupportedException("The catalog dialog needs the host's user interface.");
    }

    public bool DoModalSave(int parentWindow)
    {
      throw new NotSupportedException("The catalog dialog needs the host's user interface.");
    }
  }

  /// <summary>The host's filter for raster datasets: it offers objects of the raster dataset category.</summary>
  public class GxFilterRasterDatasetsClass : IGxObjectFilter
  {
    public string Name { get { return "Raster Datasets"; } }
    public string Description { get { return "Raster Datasets"; } }

    public bool CanChooseObject(IGxObject @object, ref esriDoubleClickResult result)
    {
      return @object != null && @object.Category == "Raster Dataset";
    }

    public bool CanDisplayObject(IGxObject @object)
    {
      return @object is IGxFolder || CanChoose(@object);
    }

    public bool CanSaveObject(IGxObject location, string newObjectName, ref bool objectAlreadyExists)
    {
      return false;
    }

    private bool CanChoose(IGxObject @object)
    {
      esriDoubleClickResult result = esriDoubleClickResult.esriDCRDefault;
      return CanChooseObject(@object, ref result);
    }
  }
}
