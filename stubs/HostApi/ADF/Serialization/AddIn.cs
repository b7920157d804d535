// Stand-in for the desktop GIS host API (ESRI.ArcGIS.ADF.Serialization): only the members this project calls.
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ESRI.ArcGIS.ADF.Serialization
{
  /// <summary>
  /// Writes an add-in's [Serializable] data into the map document's stream and reads it back.
  /// </summary>
  public static class PersistenceHelper
  {
    public static void Save<T>(Stream outStrm, T data)
    {
      new BinaryFormatter().Serialize(outStrm, data);
    }

    public static void Load<T>(Stream inStrm, ref T data)
    {
      data = (T)new BinaryFormatter().Deserialize(inStrm);
    }
  }
}
