/*
 * Sets up the AlteZo library once per process. It decodes the embedded license resource to text
 * and passes it to MediaProcessor.AlteZoInitLibrary, then sets a flag so that later calls do
 * nothing.
 */
using ESRI.ArcGIS.Video.GvParGeoprocessing.Properties;
using AlteZo;
using System;
using System.Text;

namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
    public static class AlteZoInitLibraryInit
    {
        public static bool _isAlteZoInitLibraryInitialized = false;

        public static void AlteZoInitLibraryInitialize()
        {
            if (!_isAlteZoInitLibraryInitialized)
            {
                string licenseString = ASCIIEncoding.Default.GetString(Resources.ESRI2_GV2F);
                // If this call throws, the flag stays false, so the next call tries again.
                MediaProcessor.AlteZoInitLibrary(licenseString, (UInt32)licenseString.Length);
                _isAlteZoInitLibraryInitialized = true;
            }
        }
    }
}
