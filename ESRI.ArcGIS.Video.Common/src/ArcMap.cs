using ESRI.ArcGIS.ArcMapUI;
using ESRI.ArcGIS.Framework;

namespace ESRI.ArcGIS.Video
{
    /// <summary>
    /// Static access to the hosting application for the libraries below the add-in. The add-in
    /// sets Application when the host hands it the application object.
    /// </summary>
    public static class ArcMap
    {
        public static IApplication Application { get; set; }

        public static IMxDocument Document
        {
            get
            {
                return Application == null ? null : Application.Document as IMxDocument;
            }
        }
    }
}
