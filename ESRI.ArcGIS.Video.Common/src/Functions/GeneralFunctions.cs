using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;
using Microsoft.Win32;

namespace ESRI.ArcGIS.Video.Common.Functions
{
    /// <summary>
    /// Stateless helpers shared across the add-in. The only static state is VideoFileTypes and the
    /// colour table, both built once on first use.
    /// </summary>
    public static class GeneralFunctions
    {
        #region Fields

        private static ILog log = ApplicationLog.GetLog(typeof(GeneralFunctions));

        /// <summary>
        /// Public and mutable. CreateSortedVideoDialogFilter sorts and reorders the list it is
        /// given in place, so passing this list changes its order for every other reader.
        /// </summary>
        public static List<VideoFilterType> VideoFileTypes;

        /// <summary>
        /// Holds every public static Color property of Colors, read by reflection in the order
        /// reflection returns them. The Cast works because each property value is a boxed Color.
        /// The array picks nothing at random; callers choose the index.
        /// </summary>
        public static readonly Color[] GenerateRandomColor = (from pi in typeof(Colors).GetProperties(BindingFlags.Static | BindingFlags.Public) select pi.GetValue(null, null)).Cast<Color>().ToArray();

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Runs once, before the first member of the class is used. Each FilterName is a
        /// "label|pattern" pair, so joining entries with '|' gives a valid dialog Filter string.
        /// </summary>
        static GeneralFunctions()
        {
            VideoFileTypes = new List<VideoFilterType>();

            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "H264",
                ShortName = "H.264",
                FilterName = "H.264 (*.H264)|*.H264"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "mpeg4",
                ShortName = "MPEG4",
                FilterName = "MPEG4 (*.mpeg4)|*.mpeg4"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "mpg4",
                ShortName = "MPG4",
                FilterName = "MPG4 (*.mpg4)|*.mpg4"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "mp4",
                ShortName = "MP4",
                FilterName = "MP4 (*.mp4)|*.mp4"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "mt2s",
                ShortName = "MT2S",
                FilterName = "MT2S (*.mt2s)|*.mt2s"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "ps",
                ShortName = "MPEG-2 Program Stream ",
                FilterName = "MPEG-2 Program Stream (*.ps)|*.ps"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "ts",
                ShortName = "MPEG-2 Transport Stream ",
                FilterName = "MPEG-2 Transport Stream (*.ts)|*.ts"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "mpeg2",
                ShortName = "MPEG2",
                FilterName = "MPEG2 (*.mpeg2)|*.mpeg2"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "mpg2",
                ShortName = "MPG2",
                FilterName = "MPG2 (*.mp2)|*.mp2"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "mpeg",
                ShortName = "MPEG",
                FilterName = "MPEG (*.mpeg)|*.mpeg"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "mpg",
                ShortName = "MPG",
                FilterName = "MPG (*.mpg)|*.mpg"
            });
            VideoFileTypes.Add(new VideoFilterType()
            {
                Extension = "vob",
                ShortName = "VOB",
                FilterName = "VOB (*.vob)|*.vob"
            });
        }

        #endregion Constructors

        #region Methods

        public static bool CheckPowerPointAssociation()
        {
            // A registered .ppt class under HKEY_CLASSES_ROOT is taken to mean PowerPoint files
            // can be opened. The key is closed before returning true.
            RegistryKey key = Registry.ClassesRoot.OpenSubKey(".ppt", false);
            if (key != null)
            {
                key.Close();
                return true;
            }
            return false;
        }

        /// <summary>
        /// Recursively clears files and folders from the parent folder path provided.
        /// </summary>
        /// <param name="parentFolder"></param>
        public static void ClearFilesAndFolders(string parentFolder)
        {
            // Files go first, then each subfolder is emptied by recursion before its own Delete,
            // because a non-recursive Directory.Delete fails on a non-empty folder. An IOException
            // skips that item and the loop continues. Other exceptions propagate. The parent
            // folder itself is kept.
            DirectoryInfo parentDirectory = new DirectoryInfo(parentFolder);
            foreach (FileInfo file in parentDirectory.GetFiles())
            {
                try
                {
                    // A read-only file cannot be deleted, so the flag is cleared first. If that
                    // fails, the IsReadOnly check below skips the file instead of throwing.
                    file.IsReadOnly = false;
                }
                catch (IOException)
                {
                }

                try
                {
                    if (!file.IsReadOnly)
                        file.Delete();
                }
                catch (IOException)
                {
                }
            }
            foreach (DirectoryInfo childDirectory in parentDirectory.GetDirectories())
            {
                ClearFilesAndFolders(childDirectory.FullName);
                try
                {
                    childDirectory.Delete();
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Recursively clears files and folders from the parent folder path provided.
        /// </summary>
        /// <param name="parentFolder">Parent folder from which to recursively look.</param>
        /// <param name="prefix">Clear files that match the prefix value.</param>
        public static void ClearFilesAndFolders(string parentFolder, string prefix)
        {
            DirectoryInfo parentDirectory = new DirectoryInfo(parentFolder);
            // Only top-level names are matched against prefix, with a case-sensitive StartsWith. A
            // matching subfolder is emptied completely by the one-argument overload, whatever its
            // children are called.
            foreach (FileInfo file in parentDirectory.GetFiles().Where(x => x.Name.StartsWith(prefix)))
            {
                try
                {
                    file.IsReadOnly = false;
                }
                catch (IOException)
                {
                }

                try
                {
                    if (!file.IsReadOnly)
                        file.Delete();
                }
                catch (IOException)
                {
                }
            }

            foreach (DirectoryInfo childDirectory in parentDirectory.GetDirectories().Where(x => x.Name.StartsWith(prefix)))
            {
                ClearFilesAndFolders(childDirectory.FullName);
                try
                {
                    childDirectory.Delete();
                }
                catch (IOException)
                {
                }
            }
        }

        /// <summary>
        /// Generates a string similar to "MP4 (*.mp4)|*.mp4|MPEG-2 Transport Stream (.ts)|*.ts|MPG4 (*.mpg4)|*.mpg4" 
        /// that shows up in the OpenFileDialog.
        /// </summary>
        /// <param name="defaultExtension">Extension to put first in the List</param>
        /// <param name="videoFileTypes"><see cref="VideoFilterType"/>List of video file types.</param>
        /// <returns>String representation of a sorted (default/default extension first) list 
        /// of video files filters separated by the '|' character.</returns>
        public static string CreateSortedVideoDialogFilter(string defaultExtension, List<VideoFilterType> videoFileTypes)
        {
            // Returns null, not an empty string, for a null or empty list.
            if (videoFileTypes == null || videoFileTypes.Count <= 0)
                return null;

            // ".mp4 " becomes "mp4", matching how Extension is stored.
            defaultExtension = defaultExtension.TrimStart('.').Trim(' ');

            // Sorts the caller's list in place by ShortName.
            videoFileTypes.Sort((x, y) => x.ShortName.CompareTo(y.ShortName));

            try
            {
                // Single throws InvalidOperationException when no entry or more than one entry
                // matches. That is logged, and the list then stays in plain ShortName order with
                // no default moved first.
                VideoFilterType vidFilter = videoFileTypes.Where(x => x.Extension.ToLower() == defaultExtension.ToLower()).Single(); ;
                videoFileTypes.Remove(vidFilter);
                videoFileTypes.Insert(0, vidFilter);
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
            }

            // Entries are joined with '|' and the trailing one trimmed. For example, "MP4
            // (*.mp4)|*.mp4" and "VOB (*.vob)|*.vob" give "MP4 (*.mp4)|*.mp4|VOB (*.vob)|*.vob".
            string filterString = string.Empty;
            foreach (VideoFilterType vidFilter in videoFileTypes)
                filterString += vidFilter.FilterName + "|";

            return filterString.TrimEnd('|');
        }

        /// <summary>
        /// Converts an <see cref="System.Drawing.Image"/> to a <see cref="BitmapImage"/>.
        /// </summary>
        /// <param name="image">Valid <see cref="System.Drawing.Image"/></param>
        /// <param name="height">Height to scale the image.</param>
        /// <param name="width">Width to scale the image.</param>
        /// <returns>Valid <see cref="BitmapImage"/>.</returns>
        public static BitmapImage ConvertImageToBitmap(System.Drawing.Image image, int height, int width)
        {
            // The stream stays open after return because, without CacheOption OnLoad, the
            // BitmapImage may read from it after EndInit.
            MemoryStream ms = new MemoryStream();
            image.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            ms.Position = 0;

            BitmapImage result = new BitmapImage();
            result.BeginInit();
            ms.Seek(0, SeekOrigin.Begin);
            result.StreamSource = ms;

            // -1 leaves that dimension alone. When only one of the two is set, WPF keeps the
            // aspect ratio.
            if (height != -1)
                result.DecodePixelHeight = height;

            if (width != -1)
                result.DecodePixelWidth = width;

            result.EndInit();

            return result;
        }

        /// <summary>
        /// Convert a size in feet to miles.
        /// </summary>
        /// <param name="feet"></param>
        /// <returns></returns>
        public static double ConvertFeetToMiles(double feet)
        {
            // 5280 feet per mile: 10560 ft gives 2.0.
            return feet / 5280.0;
        }

        /// <summary>
        /// Convert meters to kilometers.
        /// </summary>
        /// <param name="meters">Value of meters to convert into kilometers.</param>
        /// <returns></returns>
        public static double ConvertMetersToKilometers(double meters)
        {
            return meters * 0.001;
        }

        /// <summary>
        /// Convert meters to feet.
        /// </summary>
        /// <param name="meters">Value of meters to convert into feet.</param>
        /// <returns>Feel conversion.</returns>
        public static double ConvertMetersToFeet(double meters)
        {
            // 100 m gives 328.084 ft.
            return meters * 3.28084;
        }

        /// <summary>
        /// Convert meters to miles.
        /// </summary>
        /// <param name="meters">Value of meters to convert into miles.</param>
        /// <returns>Number of miles.</returns>
        public static double ConvertMetersToMiles(double meters)
        {
            // 1609.344 m gives about 1.0 mile.
            return meters * 0.000621371;
        }

        public static bool ContainsSpecialCharacters(string input)
        {
            // Case-sensitive, so any character outside lowercase a–z and 0–9 matches, including
            // uppercase letters and spaces.
            Regex r = new Regex("[^a-z0-9]");
            return r.IsMatch(input);
        }

        /// <summary>
        /// Finds the parent window.
        /// </summary>
        /// <param name="child">The child of the parent window.</param>
        /// <returns>Either the parent window or null.</returns>
        public static Window FindParentWindow(DependencyObject child)
        {
            // Walks the visual tree only. Returns null when no Window is an ancestor, for example
            // before the element is attached.
            DependencyObject parent = VisualTreeHelper.GetParent(child);

            // Check if this is the end of the tree
            if (parent == null) return null;

            Window parentWindow = parent as Window;
            if (parentWindow != null)
            {
                return parentWindow;
            }
            else
            {
                // Use recursion until it reaches a Window
                return FindParentWindow(parent);
            }
        }

        /// <summary>
        /// The '.' character is not allowed as part of the file name.  All other sepcial characters are removed.
        /// Format results are Month.Day.Year.Hour.MilliSec.AmPm.
        /// </summary>
        /// <returns></returns>
        public static string GenerateFileNameFromDateTime(string prefix = null)
        {
            // hh is the 12-hour clock, so tt is needed to tell AM from PM, and fff keeps calls
            // made within the same second apart. The dots are literal in the format. The AM/PM
            // text follows the current culture.
            if (string.IsNullOrEmpty(prefix))
                return string.Format("{0:MM.dd.yyyy.hh.mm.ss.fff_tt}", DateTime.Now);

            return string.Format("{0}_{1:MM.dd.yyyy.hh.mm.ss.fff_tt}", prefix, DateTime.Now);
        }

        /// <summary>
        /// Gets an existing image, or returns null.
        /// </summary>
        /// <param name="path">Valid image path.</param>
        /// <returns>Valid <see cref="BitmapImage"/> or null.</returns>
        public static BitmapImage GetExistingImage(string path)
        {
            BitmapImage image = null;

            // Returns null for a null or empty path, or when the file does not exist.
            if (!string.IsNullOrEmpty(path))
            {
                if (File.Exists(path))
                {
                    BitmapImage bmImage = new BitmapImage();
                    // The file stream is closed at the end of this block. The image stays usable,
                    // and the file is not left locked, only because CacheOption OnLoad is set
                    // before EndInit.
                    using (FileStream stream = File.OpenRead(path))
                    {
                        bmImage.BeginInit();
                        // BitmapImage is lazy
                        // It only loads the image when it needs to render or measure it. 
                        // Setting bmImage.CacheOption explicitly to BitmapCacheOption.OnLoad will 
                        // cause the BitmapImage to be fully loaded in memory and decoded. 
                        bmImage.CacheOption = BitmapCacheOption.OnLoad;
                        bmImage.StreamSource = stream;
                        bmImage.EndInit();
                    }

                    return bmImage;
                }
            }

            return image;
        }

        /// <summary>
        /// Creates System.Windows.Media.Imaging.BitmapImage from path.
        /// </summary>
        /// <param name="uriString">Either a valid http or absolute path.</param>
        /// <returns>BitMapImage.</returns>
        public static BitmapImage GetImageNotFoundIcon(string uriString)
        {
            // Needs an absolute URI. A relative path throws UriFormatException.
            return new BitmapImage(new Uri(uriString, UriKind.Absolute));
        }

        public static List<string> GetSupportedVideoFileExtensions()
        {
            // A new list is built on every call, so callers may change it. Entries are uppercase
            // with no dot, so compare without regard to case.
            List<string> extensions = new List<string>()
                {
                    "H264", "MPEG4", "MPG4", "MP4", "MT2S", "PS", "TS", "MPEG2", "MPG2","MP2","MPEG", "MPG","VOB",
                };
            return extensions;
        }

        /// <summary>
        /// Arguments are ordered r, g, b, a, unlike Color.FromArgb, which takes alpha first.
        /// </summary>
        public static System.Windows.Media.Color GetColor(byte r, byte g, byte b, byte a)
        {
            System.Windows.Media.Color color = new Color()
                {
                    R = r,
                    G = g,
                    B = b,
                    A = a
                };
            return color;
        }

        public static bool HasWriteAccessToFolder(string folderPath)
        {
            // Returns false only on UnauthorizedAccessException. Other failures, such as a missing
            // folder, propagate to the caller.
            try
            {
                // Attempt to get a list of security permissions from the folder. 
                // This will raise an exception if the path is read only or do not have access to view the permissions. 
                Directory.GetAccessControl(folderPath);
                // Create a temporary file in the folder, which is removed again when it is closed,
                // to confirm that files can actually be written there.
                using (FileStream probe = File.Create(Path.Combine(folderPath, Path.GetRandomFileName()), 1, FileOptions.DeleteOnClose))
                {
                }
                return true;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks to see if microsoft PowerPoint is installed.
        /// </summary>
        /// <returns></returns>
        public static bool IsPowerPointInstalled()
        {
            try
            {
                // Only looks up the ProgID; no PowerPoint instance is created.
                Type officeType = Type.GetTypeFromProgID("Powerpoint.Application");
                if (officeType == null)
                    return false;

                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return false;
            }
        }

        /// <summary>
        /// Tests whether or not a string is a valid file name.
        /// </summary>
        /// <param name="expression">String to test.</param>
        /// <param name="platformIndependent">Optional value indicating whethere or not to test 
        /// the string for platform independence.</param>
        /// <returns>Value indicating whether or not the string is a valid file name.</returns>
        /// <seealso cref="http://msdn.microsoft.com/en-us/library/aa365247.aspx"/>
        public static bool IsValidFileName(this string expression, bool platformIndependent = false)
        {
            // Simple Windows file path (modified to prohibit forward slash).
            string basePattern = @"^(?!^(PRN|AUX|CLOCK\$|NUL|CON|COM\d|LPT\d|\..*)(\..+)?$)[^\x00-\x1f\\?*:\"";|/]+$";

            // Overrides basePattern with a pattern for Windows file paths per Microsoft at:
            // http://msdn.microsoft.com/en-us/library/aa365247.aspx
            if (platformIndependent)
                basePattern = @"^(([a-zA-Z]:|\\)\\)?(((\.)|(\.\.)|([^\\/:\*\?""\|<>\. ](([^\\/:\*\?""\|<>\. ])|([^\\/:\*\?""\|<>]*[^\\/:\*\?""\|<>\. ]))?))\\)*[^\\/:\*\?""\|<>\. ](([^\\/:\*\?""\|<>\. ])|([^\\/:\*\?""\|<>]*[^\\/:\*\?""\|<>\. ]))?$";

            // The default pattern rejects reserved device names, with or without an extension,
            // names starting with '.', control characters and \ ? * : " ; | /. So "CON.txt" fails
            // and "clip.ts" passes. The platformIndependent pattern instead accepts a whole path
            // with an optional drive or leading backslash, with no segment ending in '.' or a
            // space.
            return Regex.IsMatch(expression, basePattern, RegexOptions.CultureInvariant);
        }

        public static void LoadAssembly(string assemblyName)
        {
            // assemblyName is a file name with extension, resolved against this assembly's folder.
            // It is loaded only when no assembly with that simple name is already in the
            // AppDomain, so a second copy is never loaded.
            string assemblyCurrentLocation = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string assemblyNameNoExtension = System.IO.Path.GetFileNameWithoutExtension(assemblyName);
            var domainAssemblies = AppDomain.CurrentDomain.GetAssemblies().Where(x => x.GetName().Name == assemblyNameNoExtension).ToList();
            if (domainAssemblies.Count == 0)
                Assembly.LoadFile(assemblyCurrentLocation + @"\" + assemblyName);
        }

        /// <summary>
        /// User selects a file to open.
        /// </summary>
        /// <param name="defaultExt"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static string OpenFileDialog(string defaultExt, string filter)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.DefaultExt = defaultExt;
            openDialog.Filter = filter;
            openDialog.Multiselect = false;

            // Cancel yields null or false, and both leave fileName null.
            bool? result = openDialog.ShowDialog();

            string fileName = null;
            if (result == true && result.HasValue)
                fileName = openDialog.FileName;

            return fileName;
        }

        public static string RemoveSpecialCharacters(string input)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                // Keeps only ASCII letters, digits and '_'. "my clip-1.ts" becomes "myclip1ts".
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_')
                    sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Removes special characters from the file name.
        /// </summary>
        /// <param name="filename">Name of the file.</param>
        /// <returns>Formatted file name.</returns>
        public static string RemoveInvalidFilePathCharacters(string filename, string replaceChar)
        {
            // Both character sets go into one character class, escaped so they match literally.
            // Each offending character is replaced on its own: "a:b?.ts" with "_" gives "a_b_.ts".
            string regexSearch = new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars());
            Regex r = new Regex(string.Format("[{0}]", Regex.Escape(regexSearch)));
            return r.Replace(filename, replaceChar);
        }

        /// <summary>
        /// User selects location to to saved.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="defaultExt"></param>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static string SaveFileDialog(string fileName, string defaultExt, string filter)
        {
            // OverwritePrompt keeps the dialog default of true here, unlike the overload below,
            // which defaults to false.
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.AddExtension = true;
            saveDialog.DefaultExt = defaultExt;
            saveDialog.FileName = fileName;
            saveDialog.Filter = filter;
            saveDialog.CheckPathExists = true;
            saveDialog.ValidateNames = true;

            bool? result = saveDialog.ShowDialog();

            string fileToSave = null;
            if (result == true && result.HasValue)
                fileToSave = saveDialog.FileName;

            return fileToSave;
        }

        /// <summary>
        /// User selects location to to saved.
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="defaultExt"></param>
        /// <param name="filter"></param>
        /// <param name="initialDirectory"></param>
        /// <param name="overwritePrompt"></param>
        /// <returns></returns>
        public static string SaveFileDialog(string fileName, string defaultExt, string filter, string initialDirectory, bool overwritePrompt = false)
        {
            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.AddExtension = true;
            saveDialog.CheckPathExists = true;
            saveDialog.CheckFileExists = false;
            saveDialog.DefaultExt = defaultExt;
            saveDialog.FileName = fileName;
            saveDialog.Filter = filter;
            saveDialog.OverwritePrompt = overwritePrompt;
            saveDialog.ValidateNames = true;

            // Used only when the folder exists. Otherwise the dialog picks its own starting
            // folder.
            if (Directory.Exists(initialDirectory))
                saveDialog.InitialDirectory = initialDirectory;

            bool? result = saveDialog.ShowDialog();

            string fileToSave = null;
            if (result == true && result.HasValue)
                fileToSave = saveDialog.FileName;

            return fileToSave;
        }

        /// <summary>
        /// Saves image as a Jpeg.
        /// </summary>
        /// <param name="image">Image file.</param>
        /// <param name="path">File path.</param>
        public static void SaveImageToJPG(Image image, string path)
        {
            // Returns without writing when the folder is missing or the extension is not exactly
            // ".jpg". The check is case-sensitive, so ".JPG" and ".jpeg" are skipped.
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                return;

            if (Path.GetExtension(path) != ".jpg")
                return;

            // Rendered at 96 DPI, with the actual size truncated to whole pixels. Measure and
            // Arrange lay the element out at that size before Render draws it.
            RenderTargetBitmap rtb = new RenderTargetBitmap((int) image.ActualWidth, (int) image.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            image.Measure(new Size((int) image.ActualWidth, (int) image.ActualHeight));
            image.Arrange(new Rect(new Size((int) image.ActualWidth, (int) image.ActualHeight)));
            rtb.Render(image);

            JpegBitmapEncoder jpegEncoder = new JpegBitmapEncoder();
            using (MemoryStream stream = new MemoryStream())
            {
                jpegEncoder.Frames.Add(BitmapFrame.Create(rtb));
                jpegEncoder.Save(stream);

                // The file is written by System.Drawing's JPEG encoder from the decoded stream.
                // Save stays inside the using block because a System.Drawing.Bitmap reads from its
                // stream for its whole lifetime.
                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(stream);
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Jpeg);
            }
        }

        /// <summary>
        /// Saves image as a Png.
        /// </summary>
        /// <param name="image">Image file.</param>
        /// <param name="path">File path.</param>
        public static void SaveImageToPNG(Image image, string path)
        {
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                return;

            // Only the exact extension ".png" is written.
            if (Path.GetExtension(path) != ".png")
                return;

            RenderTargetBitmap rtb = new RenderTargetBitmap((int)image.ActualWidth, (int)image.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            image.Measure(new Size((int)image.ActualWidth, (int)image.ActualHeight));
            image.Arrange(new Rect(new Size((int)image.ActualWidth, (int)image.ActualHeight)));
            rtb.Render(image);

            PngBitmapEncoder pngEncoder = new PngBitmapEncoder();

            using (MemoryStream stream = new MemoryStream())
            {
                pngEncoder.Frames.Add(BitmapFrame.Create(rtb));
                pngEncoder.Save(stream);

                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(stream);
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Png); 
            }
        }

        /// <summary>
        /// Saves image as a Tiff.
        /// </summary>
        /// <param name="image">Image file.</param>
        /// <param name="path">File path.</param>
        public static void SaveImageToTIF(Image image, string path)
        {
            if (!Directory.Exists(Path.GetDirectoryName(path)))
                return;

            // Only the exact extension ".tif" is written; ".tiff" is skipped.
            if (Path.GetExtension(path) != ".tif")
                return;

            RenderTargetBitmap rtb = new RenderTargetBitmap((int) image.ActualWidth, (int) image.ActualHeight, 96d, 96d, PixelFormats.Pbgra32);
            image.Measure(new Size((int) image.ActualWidth, (int) image.ActualHeight));
            image.Arrange(new Rect(new Size((int) image.ActualWidth, (int) image.ActualHeight)));
            rtb.Render(image);

            TiffBitmapEncoder tiffEncoder = new TiffBitmapEncoder();
            using (MemoryStream stream = new MemoryStream())
            {
                tiffEncoder.Frames.Add(BitmapFrame.Create(rtb));
                tiffEncoder.Save(stream);

                System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(stream);
                bmp.Save(path, System.Drawing.Imaging.ImageFormat.Tiff);
            }
        }

        public static int SecondHighestNumber(List<Int32> list)
        {
            // The list must not be empty. Copies of the maximum are ignored: {5, 9, 9, 3} gives 5.
            // When all values are equal, that value is returned: {4, 4} gives 4.
            int highestNum = list[0];
            int secondHighest = list[0];

            for (int i = 0; i < list.Count; i++)
            {
                if (list[i] > highestNum)
                    highestNum = list[i];
            }

            for (int i = 0; i < list.Count; i++)
            {
                if (highestNum != list[i] && (secondHighest == highestNum || list[i] > secondHighest))
                    secondHighest = list[i];
            }

            return secondHighest;
        }

        public static string StripPunctuation(this string s)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in s)
            {
                // Only Unicode punctuation is removed. Symbols such as '$' and '+' stay: "a-b.c$"
                // gives "abc$".
                if (!Char.IsPunctuation(c))
                    sb.Append(c);
            }
            return sb.ToString();
        }

        public static string TrimString(string input, string concatenation, int trimLength)
        {
            string result = string.Empty;
            // concatenation is always appended, even when nothing is cut. With "...", 8:
            // "abcdefghij" becomes "abcde..." (8 chars) and "abc" becomes "abc...". trimLength
            // must be at least concatenation.Length, or Remove throws.
            if (input.Length > (trimLength - concatenation.Length))
            {
                int cutLocation = trimLength - concatenation.Length;
                result = input.Remove(cutLocation) + concatenation;
            }
            else
            {
                result = input + concatenation;
            }

            return result;
        }

        public static void UDPAddressIsInvalidMessage(string videoName)
        {
            string message = "The requested address is invalid, not currently streaming, or already in use. Please check the address and try again." + Environment.NewLine + Environment.NewLine + videoName;
            MessageBox.Show(message, "Check Address", MessageBoxButton.OK, MessageBoxImage.Information);
        }

        /// <summary>
        /// Validates whether the proposed geodatabase name follows Microsoft guidelines.
        /// </summary>
        /// <param name="proposedName">Name of the proposed file geodatabase.</param>
        /// <returns>Formatted string of the geodatabase name.</returns>
        public static string ValidateFileGeodatabaseName(string proposedName)
        {
            // proposedName must not be empty, as index 0 is read. "7 flight" becomes "video_7
            // flight", then "video_7flight". Unlike RemoveSpecialCharacters, dots are kept.
            if (char.IsNumber(proposedName, 0))
                // 10.0 and above require geodatabase names to start with a letter.  Should be anyway.
                proposedName = "video_" + proposedName;

            // File name may not end or start with a space.
            char[] charsToTrim = { ' ' };
            proposedName = proposedName.Trim(charsToTrim);

            // 10.0 and above do not like special characters in the file name and the file name must start
            // with a letter. If a user enters one of them then remove the special characters.
            StringBuilder sb = new StringBuilder();
            foreach (char c in proposedName)
            {
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '.' || c == '_')
                    sb.Append(c);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Validates a string as a URI
        /// </summary>
        /// <param name="uriString"></param>
        /// <param name="shortName"></param>
        /// <param name="isStream"></param>
        /// <param name="uri"></param>
        /// <returns></returns>
        public static bool ValidateUri(string uriString, ref string shortName, ref bool isStream, ref Uri uri)
        {
            try
            {
                // shortName and isStream are set even when the result is false. A stream is a
                // well-formed URI that is neither a file nor UNC, and its shortName is the full
                // AbsoluteUri. Anything else is treated as a local file named by its base name. A
                // relative URI makes IsFile throw InvalidOperationException, which is caught below
                // and returns false.
                if (Uri.TryCreate(uriString, UriKind.RelativeOrAbsolute, out uri))
                {
                    bool vs = Uri.IsWellFormedUriString(uriString, UriKind.RelativeOrAbsolute);

                    isStream = vs && (!uri.IsFile && !uri.IsUnc);

                    shortName = isStream ? uri.AbsoluteUri.ToString() : Path.GetFileNameWithoutExtension(uri.LocalPath);

                    if (!isStream)
                    {
                        // The existence check uses the original string, not uri.LocalPath.
                        FileInfo fi = new FileInfo(uriString);

                        if (fi.Exists)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (isStream && vs)
                            return true;

                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (ArgumentException ex)
            {
                log.Error(ex.Message, ex);
                return false;
            }
            catch (InvalidOperationException ex)
            {
                log.Error(ex.Message, ex);
                return false;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
                return false;
            }
        }

        #endregion Methods
    }

    /// <summary>
    /// FilterName must contain exactly one '|', since entries are joined with '|'. Extension is
    /// stored without the dot and compared without regard to case.
    /// </summary>
    public class VideoFilterType
    {
        public string Extension { get; set; }
        public string ShortName { get; set; }
        public string FilterName { get; set; }
    }
}
