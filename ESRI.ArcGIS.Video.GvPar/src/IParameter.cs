/*
 * Named parameter whose value is an untyped object, so readers cast it.
 */
namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    public interface IParameter : INamed
    {
        object Value { get; set; }
    }
}
