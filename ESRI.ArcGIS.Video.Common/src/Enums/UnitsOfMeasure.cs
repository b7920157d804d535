/*
 * Chooses Imperial, Metric or Default units, with Default taking the value 2.
 */
namespace ESRI.ArcGIS.Video.Common.Enums
{
    public enum UnitsOfMeasure { Imperial, Metric, Default }
}
