namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    /// <summary>
    /// The numeric values are the stored codes, so they must stay as they are.
    /// </summary>
    public enum CGMColorType
    {
        CGM_COLOR_RGB = 1,				  //red green blue
        CGM_COLOR_CEILAB = 2,
        CGM_COLOR_CEILUV = 3,
        CGM_COLOR_CMYK = 4,			  //cyan magenta yellow black
        CGM_COLOR_RGB_RELATED = 5		      //US Air Force DIGEST
    };

    public enum CGMJoinTypes
    {
        CGM_JOIN_UNSPECIFIED = 1,		  //UNSPECIFIED????
        CGM_JOIN_MITRE = 2,			  //angled
        CGM_JOIN_ROUND = 3,			  //rounded
        CGM_JOIN_BEVEL = 4			  //squared
    };

    public enum CGMLineStyles
    {
        CGM_LINE_SOLID = 1,			  // _______
        CGM_LINE_DASHED = 2,			  // __ __ __
        CGM_LINE_DOTTED = 3,			  // . . . .
        CGM_LINE_DASH_DOT = 4,			  // __ . __ .
        CGM_LINE_DASH_DOT_DOT = 5		      // __ . . __ . .
    };

    public enum CGMCapTypes
    {
        CGM_CAP_UNSPECIFIED = 1,		  //UNSPECIFIED
        CGM_CAP_BUTT = 2,			  //rectangular
        CGM_CAP_ROUND = 3,			  //hemispherical
        CGM_CAP_PROJECTING_SQUARE = 4,		  //rectangular and projecting beyond the end of the line by an amount equal to one half of the linewidth.
        CGM_CAP_TRIANGLE = 5			  // POINT (NOT VALID FOR CGM)
    };

    /// <summary>
    /// Unlike most enums here, fill styles start at 0.
    /// </summary>
    public enum CGMFillStyles
    {
        CGM_FILL_HOLLOW = 0,
        CGM_FILL_SOLID = 1,
        CGM_FILL_PATTERN = 2,
        CGM_FILL_HATCH = 3,
        CGM_FILL_EMPTY = 4,
        CGM_FILL_GEOMETRIC_PATTERN = 5,
        CGM_FILL_INTERPOLATED = 6

    }

    public enum CGMHatchStyles
    {
        CGM_HATCH_HORIZONTAL = 1,		  //-----
        CGM_HATCH_VERTICAL = 2,		  //|||||
        CGM_HATCH_POS_SLOPE = 3,		  //\\\\\
        CGM_HATCH_NEG_SLOPE = 4,		  // FORWARD DIAGONAL
        CGM_HATCH_HORIZ_VERT_CROSS = 5,		  //+++++
        CGM_HATCH_DIAGONAL_CROSS = 6		  //xxxxx
    };

    /// <summary>
    /// Close types start at 0.
    /// </summary>
    public enum CGMCloseTypes
    {
        CGM_CLOSE_OPEN = 0,			  //connection closed by a single line segment
        CGM_CLOSE_CHORD = 1,			  //pass through three equally spaced points on the ellipse.
        CGM_CLOSE_PIE = 2			      //joins ends of chord to center of the related ellipse
    }

    /*
	// Appendix A - (Registered) Element Class and Element ID values
	*/
    public enum CGMElementID
    {
        /// <summary>
        /// Values 0 to 8 are element class codes. The trailing numbers are from the existing notes.
        /// </summary>
        CGM_ELEMT_DELIMETER = 0,				  //32
        CGM_ELEMT_METAFILE_DESCRIPTOR = 1,	  //32
        CGM_ELEMT_PICTURE_DESCRIPTOR = 2,		  //32
        CGM_ELEMT_CONTROL = 3,				  //33
        CGM_ELEMT_GRAPHICAL_PRIMITIVE = 4,	  //33
        CGM_ELEMT_ATTRIBUTE = 5,				  //34
        CGM_ELEMT_ESCAPE = 6,					  //34
        CGM_ELEMT_SEGMENT_CTRL_ATTRIBUTES = 7, //35
        CGM_ELEMT_APP_STRUCTURE = 8,			  //36
        /// <summary>
        /// CGM_ELEMT_COUNT is the number of classes above, not a class itself.
        /// </summary>
        CGM_ELEMT_COUNT = 9
    };
}
