/*
 * Read-only name contract shared by the class, element and parameter interfaces.
 */
namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    public interface INamed
    {
        string Name { get; }
    }
}
