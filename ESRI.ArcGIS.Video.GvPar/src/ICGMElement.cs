/*
 * Internal contract for a named element keyed by a CGMElementID value and count.
 */
namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    internal interface ICGMElement : INamed
    {
        CGMElementID ElemID { get; }
        int Count { get; }
    }
}
