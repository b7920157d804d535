/*
 * Holds internal, mutable static settings shared across the assembly: a license date restriction
 * flag, an expiration date and a version message.
 */
using System;
using ESRI.ArcGIS.esriSystem; 
using System.Windows;

namespace ESRI.ArcGIS.Video.Geoprocessing
{
    public class VideoGeprocessingGlobal
    {
        internal static Boolean IsLicenseDateRestricted = false;
        internal static DateTime LicenseExpirationDate = new DateTime(2017, 3, 15);
        internal static string VersionMessage = "Full Motion Video GP Tools v1.3.2 for ArcGIS Desktop 10.3.1";
    }
}
