// Stand-in for the presentation program's interop (Microsoft.Office.Interop.PowerPoint): only the members the
// bookmark export calls. It keeps the presentations, slides, pictures and texts added to it, and SaveAs writes a
// plain text file listing them, which Open reads back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.PowerPoint
{
    public enum PpSlideLayout
    {
        ppLayoutTitleOnly,
        ppLayoutBlank
    }

    public enum PpSaveAsFileType
    {
        ppSaveAsOpenXMLPresentation
    }

    /// <summary>
    /// The running program. Like the real one it is a single instance, so every Application object of the process
    /// sees the same open presentations until Quit.
    /// </summary>
    [ComVisible(true)]
    [Guid("91493441-5A91-11CF-8700-00AA0060263B")]
    [ProgId("PowerPoint.Application")]
    [ClassInterface(ClassInterfaceType.AutoDispatch)]
    public class Application
    {
        private static readonly Presentations presentations = new Presentations();
        private static readonly Assistant assistant = new Assistant();

        public MsoTriState Visible { get; set; }

        public Presentations Presentations
        {
            get { return presentations; }
        }

        public Assistant Assistant
        {
            get { return assistant; }
        }

        /// <summary>
        /// The last opened or added presentation; with none open this throws, as the program does.
        /// </summary>
        public Presentation ActivePresentation
        {
            get
            {
                if (presentations.Count == 0)
                    throw new COMException("No presentation is open.");
                return presentations[presentations.Count];
            }
        }

        public void Quit()
        {
            presentations.Clear();
        }
    }

    public class Presentations
    {
        private readonly List<Presentation> items = new List<Presentation>();

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>
        /// One-based, as in the program.
        /// </summary>
        public Presentation this[int index]
        {
            get { return items[index - 1]; }
        }

        public Presentation Add(MsoTriState withWindow)
        {
            var presentation = new Presentation(this);
            items.Add(presentation);
            return presentation;
        }

        /// <summary>
        /// Reads only the text file that SaveAs in this stub writes, and all three flags are
        /// ignored; the program opens real presentation files.
        /// </summary>
        public Presentation Open(string fileName, MsoTriState readOnly, MsoTriState untitled, MsoTriState withWindow)
        {
            var presentation = new Presentation(this);
            presentation.Load(fileName);
            items.Add(presentation);
            return presentation;
        }

        internal void Remove(Presentation presentation)
        {
            items.Remove(presentation);
        }

        internal void Clear()
        {
            items.Clear();
        }
    }

    public interface _Presentation
    {
        string FullName { get; }

        string Path { get; }

        Slides Slides { get; }

        void SaveAs(string fileName, PpSaveAsFileType fileFormat, MsoTriState embedTrueTypeFonts);

        void Close();
    }

    public class Presentation : _Presentation
    {
        private readonly Presentations owner;
        private readonly Slides slides = new Slides();

        internal Presentation(Presentations owner)
        {
            this.owner = owner;
            FullName = string.Empty;
            Path = string.Empty;
        }

        public string FullName { get; private set; }

        /// <summary>
        /// The folder of the saved file; empty until the presentation is saved or opened.
        /// </summary>
        public string Path { get; private set; }

        public Slides Slides
        {
            get { return slides; }
        }

        /// <summary>
        /// Writes one line per slide, picture and text, in order.
        /// </summary>
        public void SaveAs(string fileName, PpSaveAsFileType fileFormat, MsoTriState embedTrueTypeFonts)
        {
            var text = new StringBuilder();
            for (var i = 1; i <= slides.Count; i++)
            {
                var slide = slides[i];
                text.AppendLine("Slide\t" + slide.Layout);
                for (var j = 1; j <= slide.Shapes.Count; j++)
                {
                    var shape = slide.Shapes[j];
                    if (shape.FileName != null)
                        text.AppendLine(string.Format("Picture\t{0}\t{1}\t{2}\t{3}\t{4}", shape.FileName, shape.Left,
                                                      shape.Top, shape.Width, shape.Height));
                    else
                        text.AppendLine("Text\t" + Escape(shape.TextFrame.TextRange.Text));
                }
                text.AppendLine("Notes\t" + Escape(slide.NotesPage.Shapes[2].TextFrame.TextRange.Text));
            }
            // Plain text whatever fileFormat says; the program writes a presentation in the format
            // asked for.
            File.WriteAllText(fileName, text.ToString());
            FullName = fileName;
            Path = System.IO.Path.GetDirectoryName(fileName);
        }

        public void Close()
        {
            owner.Remove(this);
        }

        internal void Load(string fileName)
        {
            Slide slide = null;
            foreach (var line in File.ReadAllLines(fileName))
            {
                var fields = line.Split('\t');
                switch (fields[0])
                {
                    case "Slide":
                        slide = slides.Add(slides.Count + 1,
                                           (PpSlideLayout)Enum.Parse(typeof(PpSlideLayout), fields[1]));
                        break;
                    case "Picture":
                        slide.Shapes.AddPicture(fields[1], MsoTriState.msoFalse, MsoTriState.msoTrue,
                                                float.Parse(fields[2]), float.Parse(fields[3]),
                                                float.Parse(fields[4]), float.Parse(fields[5]));
                        break;
                    case "Text":
                        slide.Shapes[1].TextFrame.TextRange.Text = Unescape(fields[1]);
                        break;
                    case "Notes":
                        slide.NotesPage.Shapes[2].TextFrame.TextRange.Text = Unescape(fields[1]);
                        break;
                }
            }
            FullName = fileName;
            Path = System.IO.Path.GetDirectoryName(fileName);
        }

        private static string Escape(string text)
        {
            return (text ?? string.Empty).Replace("\\", "\\\\").Replace("\r", "\\r").Replace("\n", "\\n").Replace("\t", "\\t");
        }

        private static string Unescape(string text)
        {
            var result = new StringBuilder();
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '\\' && i + 1 < text.Length)
                {
                    i++;
                    result.Append(text[i] == 'n' ? '\n' : text[i] == 'r' ? '\r' : text[i] == 't' ? '\t' : text[i]);
                }
                else
                {
                    result.Append(text[i]);
                }
            }
            return result.ToString();
        }
    }

    public class Slides
    {
        private readonly List<Slide> items = new List<Slide>();

        public int Count
        {
            get { return items.Count; }
        }

        public Slide this[int index]
        {
            get { return items[index - 1]; }
        }

        /// <summary>
        /// Inserts at the one-based index. A title-only slide starts with its title placeholder.
        /// </summary>
        public Slide Add(int index, PpSlideLayout layout)
        {
            var slide = new Slide(layout);
            items.Insert(index - 1, slide);
            return slide;
        }
    }

    public interface _Slide
    {
        Shapes Shapes { get; }

        Design Design { get; }

        SlideRange NotesPage { get; }
    }

    public class Slide : _Slide
    {
        /// <summary>
        /// One design is shared by every slide of every presentation in this stub, so a change to
        /// the master size shows everywhere. The program keeps designs per presentation.
        /// </summary>
        private static readonly Design design = new Design();

        internal Slide(PpSlideLayout layout)
        {
            Layout = layout;
            Shapes = new Shapes();
            if (layout == PpSlideLayout.ppLayoutTitleOnly)
                Shapes.AddPlaceholder();
            NotesPage = new SlideRange();
            NotesPage.Shapes.AddPlaceholder();
            NotesPage.Shapes.AddPlaceholder();
        }

        public PpSlideLayout Layout { get; private set; }

        public Shapes Shapes { get; private set; }

        /// <summary>
        /// All slides share one design and master.
        /// </summary>
        public Design Design
        {
            get { return design; }
        }

        public SlideRange NotesPage { get; private set; }
    }

    /// <summary>
    /// A notes page: shape 1 is the slide image, shape 2 the notes body.
    /// </summary>
    public class SlideRange
    {
        public SlideRange()
        {
            Shapes = new Shapes();
        }

        public Shapes Shapes { get; private set; }
    }

    public class Design
    {
        public Design()
        {
            SlideMaster = new Master();
        }

        public Master SlideMaster { get; private set; }
    }

    /// <summary>
    /// The default 4:3 slide, 720 x 540 points.
    /// </summary>
    public class Master
    {
        public Master()
        {
            // Fixed in this stub; in the program the master has the presentation's own slide size.
            Width = 720;
            Height = 540;
        }

        public float Width { get; set; }

        public float Height { get; set; }
    }

    public class Shapes
    {
        private readonly List<Shape> items = new List<Shape>();

        public int Count
        {
            get { return items.Count; }
        }

        public Shape this[int index]
        {
            get { return items[index - 1]; }
        }

        /// <summary>
        /// The picture file is only recorded, never read or checked, and both flags are ignored.
        /// The program loads the picture and fails when the file is missing.
        /// </summary>
        public Shape AddPicture(string fileName, MsoTriState linkToFile, MsoTriState saveWithDocument, float left,
                                float top, float width, float height)
        {
            var shape = new Shape {FileName = fileName, Left = left, Top = top, Width = width, Height = height};
            items.Add(shape);
            return shape;
        }

        internal void AddPlaceholder()
        {
            items.Add(new Shape());
        }
    }

    public class Shape
    {
        public Shape()
        {
            TextFrame = new TextFrame();
        }

        /// <summary>
        /// The picture file for a picture shape; null for a text placeholder.
        /// </summary>
        public string FileName { get; internal set; }

        public float Left { get; internal set; }

        public float Top { get; internal set; }

        public float Width { get; internal set; }

        public float Height { get; internal set; }

        public TextFrame TextFrame { get; private set; }
    }

    public class TextFrame
    {
        public TextFrame()
        {
            TextRange = new TextRange();
        }

        public TextRange TextRange { get; private set; }
    }

    public class TextRange
    {
        public string Text { get; set; }
    }
}
