/*
 * Names four distance units, numbered from feet as 0 to miles as 3.
 */
namespace ESRI.ArcGIS.Video.Common.Enums
{
    public enum MeasureUnitType { feet, kilometers, meters, miles }
}
