// Stand-in for the desktop GIS host API (ESRI.ArcGIS.esriSystem): only the members this project calls.
using System.Collections.Generic;
using System.Linq;

namespace ESRI.ArcGIS.esriSystem
{
  public class UIDClass : UID, IUID
  {
    public object Value { get; set; }

    /// <summary>Two ids are the same when their values are equal.</summary>
    public bool Compare(UID otherID)
    {
      return otherID != null && object.Equals(Value, otherID.Value);
    }
  }

  public interface IEnumName
  {
    void Reset();
    IName Next();
  }

  /// <summary>A list of names walked with Next; Next gives null past the end.</summary>
  public class EnumNameClass : IEnumName
  {
    private readonly List<IName> names;
    private int position;

    public EnumNameClass(IEnumerable<IName> names)
    {
      this.names = names.ToList();
    }

    public void Reset() { position = 0; }

    public IName Next() { return position < names.Count ? names[position++] : null; }
  }

  public interface IExtension
  {
    string Name { get; }
    void Startup(ref object initializationData);
    void Shutdown();
  }

  public interface IExtensionManager
  {
    int ExtensionCount { get; }
    IExtension get_Extension(int index);
    IExtension FindExtension(object nameOrID);
  }
}
