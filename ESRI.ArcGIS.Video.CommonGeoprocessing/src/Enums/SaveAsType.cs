/*
 * Represents raster output format codes as objects wrapping the string held in Value, obtained
 * through the static properties because the constructor is private. Each property builds a new
 * instance on every read, so two reads of BIL are different objects and compare unequal by
 * reference; compare Value instead.
 */
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Enums
{
    public class SaveAsType
    {
        /// <summary>
        /// Private, so outside code cannot create codes beyond the listed ones; Value still has a
        /// public setter, which changes only the one instance it is called on.
        /// </summary>
        private SaveAsType(string value) { Value = value; }

        public string Value
        {
            get;
            set;
        }
        public static SaveAsType BIL { get { return new SaveAsType("BIL"); } }
        public static SaveAsType BIP { get { return new SaveAsType("BIP"); } }
        public static SaveAsType BMP { get { return new SaveAsType("BMP"); } }
        public static SaveAsType BSQ { get { return new SaveAsType("BSQ"); } }
        /// <summary>
        /// Property names and codes can differ: ENVI_Raster_Format yields "ENVI" and
        /// Geodatabase_Raster yields "GDB".
        /// </summary>
        public static SaveAsType ENVI_Raster_Format { get { return new SaveAsType("ENVI"); } }
        public static SaveAsType Geodatabase_Raster { get { return new SaveAsType("GDB"); } }
        public static SaveAsType GIF { get { return new SaveAsType("GIF"); } }
        public static SaveAsType GRID { get { return new SaveAsType("GRID"); } }
        public static SaveAsType HDF4 { get { return new SaveAsType("HDF4"); } }
        public static SaveAsType Imagine { get { return new SaveAsType("IMAGINE Image"); } }
        public static SaveAsType JPEG { get { return new SaveAsType("JPG"); } }
        public static SaveAsType JP2000 { get { return new SaveAsType("JP2"); } }
        public static SaveAsType PCRaster { get { return new SaveAsType("MAP"); } }
        public static SaveAsType Memory_Raster { get { return new SaveAsType("MEM"); } }
        public static SaveAsType PCI_Raster { get { return new SaveAsType("PIX"); } }
        public static SaveAsType PNG { get { return new SaveAsType("PNG"); } }
        public static SaveAsType Idrisi_Raster_Format { get { return new SaveAsType("RST"); } }
        public static SaveAsType TIFF { get { return new SaveAsType("TIFF"); } }
        public static SaveAsType X11_Pixmap { get { return new SaveAsType("XPM"); } }
    }
}
