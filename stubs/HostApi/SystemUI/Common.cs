// Stand-in for the desktop GIS host API (ESRI.ArcGIS.SystemUI): only the members this project calls.
using System;
using ESRI.ArcGIS.esriSystem;

namespace ESRI.ArcGIS.SystemUI
{
  public interface IDataObjectHelper
  {
    object InternalObject { get; set; }
    bool CanGetNames();
    IEnumName GetNames();
    bool CanGetFiles();
    object GetFiles();
  }

  /// <summary>
  /// Reads a dropped data object: the files of a file drop, and the host's names, which the host
  /// puts in the data object under "ESRI Names".
  /// </summary>
  public class DataObjectHelperClass : IDataObjectHelper
  {
    private const string NamesFormat = "ESRI Names";

    public object InternalObject { get; set; }

    private System.Windows.IDataObject DataObject
    {
      get { return InternalObject as System.Windows.IDataObject; }
    }

    public bool CanGetNames()
    {
      return DataObject != null && DataObject.GetDataPresent(NamesFormat) && DataObject.GetData(NamesFormat) is IEnumName;
    }

    public IEnumName GetNames()
    {
      return DataObject == null ? null : DataObject.GetData(NamesFormat) as IEnumName;
    }

    public bool CanGetFiles()
    {
      return DataObject != null && DataObject.GetDataPresent(System.Windows.DataFormats.FileDrop);
    }

    public object GetFiles()
    {
      return DataObject == null ? null : DataObject.GetData(System.Windows.DataFormats.FileDrop);
    }
  }
}
