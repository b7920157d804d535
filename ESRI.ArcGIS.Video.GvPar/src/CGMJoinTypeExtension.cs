using System.Windows.Media;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    /// <summary> A class that possesses neat extensions to the CGMJoinTypes enum which add the convert functions.</summary>
    public static class CGMJoinTypeExtension
    {
        /// <summary> A function which is used to get the corresponding WPF <see cref="PenLineJoin"/> PenLineJoin.</summary>
        /// <returns>Returns the corresponding WPF <see cref="PenLineJoin"/> PenLineJoin.</returns>
        public static PenLineJoin GetLineJoin(this CGMJoinTypes jt)
        {
            // Enum values start at 1; anything beyond the four entries falls back to the first
            // join, Round.
            int t = (int)jt - 1;
            if (t < joins.Length)
                return joins[t];
            return joins[0];
        }

        /// <summary>
        /// Index 0 serves as the fallback, which is why Round appears twice.
        /// </summary>
        private static PenLineJoin[] joins = { PenLineJoin.Round, PenLineJoin.Miter, PenLineJoin.Round, PenLineJoin.Bevel };
    }
}
