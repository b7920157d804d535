namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    ///<summary> A class that possesses neat extensions to the CGMColorType enum which add the convert functions.</summary>
    static class CGMColorTypeExtension
    {
        /// <summary> A function which is used to get the name of the color components of the specified CGMColorType.</summary>
        /// <returns>Returns the name of the color components.</returns>
        public static string Components(this CGMColorType type)
        {
            // The enum is treated as 1-based, so value 1 maps to index 0; a value past the table
            // falls back to the first entry.
            int t = (int)type - 1;
            if (t < components.Length)
                return components[t];
            return components[0];
        }

        /// <summary>
        /// The first and last entries are both "rgb", so the fallback and the final type give the
        /// same name.
        /// </summary>
        private static string[] components = new string[] { "rgb", "lab", "luv", "cmyk", "rgb" };
    }
}
