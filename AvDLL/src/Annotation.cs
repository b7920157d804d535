using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

/*
 * Interop CGM code.
 */
namespace AvDLL
{
	/*
	 * CGMDescriptor - description on how to create an instance of a particular annotation.
	 */
	public abstract class CGMDescriptor
	{
		/*
		 * Setters and getters 
		 */
		protected IntPtr Handle {get; set;}

		/*
		 * Move the annotation as specified in the request's info field.
		 *
		 * arguments:
		 *    x - X destination of where to move annotation
		 *    y - Y destination of where to move annotation
		 *    hereafter - If the new annotation position is good for all time, or just now.
	 	 *
		 */
		public abstract void Move(int x, int y, bool hereafter);

		/*
		 * Modify the shape data in the shapes argument as specified in the
		 * request's info field.
		 *
		 * arguments:
		 *    shapes - shape data that needs to be altered before regeneration
		 *    hereafter - If these new shapes are good for all time, or just now.
		 */
		public abstract void Modify(object[] shapes, bool hereafter);

		/*
		 * Delete this annotation and all its parts.
		 *
		 * arguments:
		 *     globally - If the annotation need be deleted from all future retrieval.
		 */
		public abstract void Delete(bool globally);

		protected CGMDescriptor()
                {
                }
	}

	/*
	 * Annotation class and supporting code.
	 */

	abstract class Annotation
	{
		/*
		 * setting and acquisition methods.
		 */
		public Color AuxiliaryColor {get; set;}          // background color
		public Color StrokeColor {get; set;}             // outline color
		public Color FillColor {get; set;}               // fill color
		public Color TextColor {get; set;}               // text color
		public CGMLineStyle StrokeStyle {get; set;}      // outline style
		public CGMFillStyle FillStyle {get; set;}        // fill style
		public CGMHatchStyle HatchStyle {get; set;}      // hatch style
		public int StrokeWidth {get; set;}               // outline width in pixels
		public bool EdgeVisible {get; set;}              // if outline is visible

		/*
		 * Get the raw CGM meta data.
		 */
		public abstract byte[] Data {get;}

		/*
		 * A couple of non-part specific items an annotation should have.
		 */
		protected abstract StrokeType StrokeType {get;}

		/*
		 * Initialize default parts to be used for the annotation.
		 */
		protected Annotation(CGMLineStyle es = CGMLineStyle.SOLID,
				  CGMFillStyle fs = CGMFillStyle.EMPTY,
				  CGMHatchStyle hs = CGMHatchStyle.NONE)
		{
			// With these defaults an annotation has a solid, visible, black outline one pixel
			// wide, no fill or hatch, and black text.
			StrokeStyle = es; FillStyle = fs;
			HatchStyle = hs;
			AuxiliaryColor = Color.Transparent;
			FillColor = Color.Transparent;
			StrokeColor = Color.Black;
			TextColor = Color.Black;
			StrokeWidth = 1;
			EdgeVisible = true;
		}

		/*
		 * Create the CGM data around an annotation.
		 */
		public static byte[] CreateMetafileData(Annotation[] annots)
		{
			// The header always goes first and the footer last, with the annotations between them
			// in array order. An empty array yields only the header and footer, and a null element
			// fails when the parts are joined.
			byte[][] annotsData = new byte[annots.Length+2][];
			
			annotsData[0] = Annotation.Header;
			annotsData[annotsData.Length-1] = Annotation.Footer;
			for (int i=0; i<annots.Length; ++i)
				annotsData[i+1] = annots[i].Data;

			return Annotation.EmitConcatenated(annotsData);
		}

		/*
		 * Get the Header and Footer.
		 */
		static public byte[] Header
		{
			get
			{
				// The date is taken from the clock on every read, so headers built on different
				// days differ.
				string dateStr = "NITF/CGM;ProfileEd:2301-2/Source:AFRL-IV;Date:" + string.Format("{0:yyyyMMdd}", DateTime.Now);
				byte[][] fontList = new byte[defaultFonts.Length * 2][];
				int fonts_len = 0;
				for (int i = 0; i < defaultFonts.Length; i++)
				{
					// Each font adds one length byte plus its characters to the parameter length.
					fonts_len += defaultFonts[i].Length + 1;
					fontList[i * 2] = new byte[1] { (byte) defaultFonts[i].Length };
					fontList[i * 2 + 1] = EmitStringAsBytes(defaultFonts[i]);
				}
				byte[][] beginClasses = new byte[11][];

				// The parameter is a length byte followed by the string, so it takes Length + 1
				// bytes. A pad byte is added when that total is odd to keep the command
				// even-sized. "Created CGM" has 11 characters, giving 12 bytes and no pad. The
				// length counts characters, which matches the UTF-8 byte count only for ASCII
				// text, and it must stay below 256 to fit the byte.
				beginClasses[0] = EmitConcatenated(new byte[][] {// BEGMF
								EmitSignature(0, 1, beginMeta.Length + 1),
								new byte[1] { (byte) beginMeta.Length },
								EmitStringAsBytes(beginMeta),
								new byte[beginMeta.Length % 2 == 0 ? 1 : 0] } );

				beginClasses[1] = EmitVDC(1, 1, new int[] { 1 });                                // COLVALEXT
				beginClasses[2] = EmitVDC(1, 11, new int[] { 1, 65535, 1 });                     // TXFONTLIST

				beginClasses[3] = EmitConcatenated(new byte[][] {                                // METPROFILE
								EmitSignature(1, 2, dateStr.Length + 1),
								new byte[1] { (byte) dateStr.Length },
								EmitStringAsBytes(dateStr),
								new byte[dateStr.Length % 2 == 0 ? 1 : 0] } );

				// fonts_len already includes each font's length byte, so one pad byte is added
				// only when the whole list is odd.
				beginClasses[4] = EmitConcatenated(new byte[][] {                                // FONTPROPLIST
								EmitSignature(1, 13, fonts_len),
								EmitConcatenated(fontList),
								new byte[fonts_len % 2 == 1 ? 1 : 0] } );

				beginClasses[5] = EmitConcatenated(new byte[][] {                                // BEGPIC
								EmitSignature(0, 3, beginPicture.Length + 1),
								new byte[1] { (byte) beginPicture.Length },
								EmitStringAsBytes(beginPicture),
								new byte[beginPicture.Length % 2 == 0 ? 1 : 0] } );

				beginClasses[6] = EmitVDC(2, 2, new int[] { 1 });                                // SCALEMODE
				beginClasses[7] = EmitVDC(2, 5, new int[] { 0 });                                // LINEWIDTHMODE
				beginClasses[8] = EmitVDC(2, 3, new int[] { 0 });                                // MARKERSIZEMODE
				beginClasses[9] = EmitVDC(2, 6, new int[] { 0, 3000, 300, 0 });                  // EDGEWIDTHMODE
				// The picture body is opened last, so annotation data written after the header
				// lands inside it.
				beginClasses[10] = EmitVDC(0, 4, new int[] { });                                 // BEGPICBODY

				return EmitConcatenated(beginClasses);
			}
		}

		/// <summary>
		/// Closes the picture before the metafile, reversing the order in which the header opened
		/// them.
		/// </summary>
		static public byte[] Footer
		{
			get
			{
				return EmitConcatenated(new byte[][] {
								EmitVDC(0, 5, new int[] {}),                             // ENDGPIC
								EmitVDC(0, 2, new int[] {}) } );                         // ENDMF
			}
		}

		/*
		 * Various emit and helper code.
		 */
		static public byte[] EmitStringAsBytes(string str)
		{
			System.Text.Encoding p = new System.Text.UTF8Encoding();
			return p.GetBytes(str);
		}

		/// <summary>
		/// Builds a 16-bit big-endian command header with the class in bits 12-15, the id in bits
		/// 5-11 and the parameter length in bits 0-4. For example cls 1, id 1, len 2 gives 0x1022.
		/// A length of 31 or more sets the low field to 31 and appends the length as a second
		/// 16-bit word, of which only the low 16 bits are kept.
		/// </summary>
		static public byte[] EmitSignature(int cls, int id, int len)
		{
			int res = cls<<12;
			res += id<<5;
			byte[] buf = null;
			if (len < 31)
			{
				buf = new byte[2];
				res += len;
			}
			else
			{
				buf = new byte[4];
				res += 31;
			}
			buf[0] = (byte)((res & 0xff00) >> 8);
			buf[1] = (byte)(res & 0xff);
			if (buf.Length > 2)
			{
				buf[2] = (byte)((len & 0xff00) >> 8);
				buf[3] = (byte)(len & 0xff);
			}

			return buf;
		}

		static public byte[] EmitAsVDCElement(int item)
		{
			byte[] ret = new byte[2];
			ret[0] = (byte)((item & 0xff00) >> 8);
			ret[1] = (byte)(item & 0xff);
			return ret;
		}

		/// <summary>
		/// Each item is written as a big-endian 16-bit word and only its low 16 bits are kept, so
		/// 65535 is the largest value that survives unchanged.
		/// </summary>
		static public byte[] EmitVDC(int cls, int id, params int[] items)
		{
			byte[] hdr = EmitSignature(cls, id, items.Length * 2);
			byte[] ret = new byte[hdr.Length + items.Length * 2];
			Array.Copy(hdr, ret, hdr.Length);
			for (int i=0; i<items.Length; ++i)
			{
				ret[hdr.Length + i*2] = (byte)((items[i] & 0xff00) >> 8);
				ret[hdr.Length + i*2 + 1] = (byte)(items[i] & 0xff);
			}

			return ret;
		}

		/// <summary>
		/// The total size is summed first so the result is allocated once, and the parts are then
		/// copied in the order given.
		/// </summary>
		static public byte[] EmitConcatenated(params byte[][] classes)
		{
			int len = 0, pos = 0;
			foreach (byte[] clss in classes)
				len += clss.Length;
			
			byte[] res = new byte[len];
			foreach (byte[] clss in classes)
			{
				Array.Copy(clss, 0, res, pos, clss.Length);
				pos += clss.Length;
			}

			return res;
		}

		/*
		 * Default common CGM fonts.
		 */
		protected static string[] defaultFonts = new string[]
		{
			"TIMES_ROMAN",
			"TIMES_ITALIC",
			"TIMES_BOLD",
			"TIMES_BOLD_ITALIC",
			"HELVETICA",
			"HELVETICA_ITALIC",
			"HELVETICA_BOLD",
			"HELVETICA_BOLD_ITALIC",
			"COURIER",
			"COURIER_BOLD",
			"COURIER_ITALIC",
			"COURIER_BOLD_ITALIC",
			"HERSHEY/CARTOGRAPHIC_ROMAN",
			"HERSHEY/CARTOGRAPHIC_GREEK",
			"HERSHEY/SIMPLEX_ROMAN",
			"HERSHEY/SIMPLEX_GREEK",
			"HERSHEY/SIMPLEX_SCRIPT",
			"HERSHEY/COMPLEX_ROMAN",
			"HERSHEY/COMPLEX_GREEK",
			"HERSHEY/COMPLEX_SCRIPT",
			"HERSHEY/COMPLEX_ITALIC",
			"HERSHEY/COMPLEX_CYRILLIC",
			"HERSHEY/DUPLEX_ROMAN",
			"HERSHEY/TRIPLEX_ROMAN",
			"HERSHEY/TRIPLEX_ITALIC",
			"HERSHEY/GOTHIC_GERMAN",
			"HERSHEY/GOTHIC_ENGLISH",
			"HERSHEY/GOTHIC_ITALIAN" };
		private static string beginMeta = "Created CGM";
		private static string beginPicture = "the picture";
	}
}
