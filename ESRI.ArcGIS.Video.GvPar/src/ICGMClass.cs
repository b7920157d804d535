/*
 * Internal contract for a named CGM class with an integer ID and count.
 */
namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    internal interface ICGMClass : INamed
    {
        int ClassID { get; }
        int Count { get; }
    }
}
