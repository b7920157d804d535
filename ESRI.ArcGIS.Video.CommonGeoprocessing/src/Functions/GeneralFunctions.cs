/*
 * Static helpers with no shared state: deleting files by extension, checking a file extension
 * against a fixed list of video types, and filtering characters out of strings. Others append
 * debug logs to text files and shape a proposed name toward file geodatabase rules. The two
 * logging methods carry Conditional("DEBUG"), so the compiler drops calls to them, including their
 * argument evaluation, from code built without the DEBUG symbol.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Functions
{
    public static class GeneralFunctions
    {
        /// <summary>Deletes the files within the directory specificed with given extension(s).</summary>
        /// <param name="directory">Path to the directory.</param>
        /// <param name="extensions">File extensions to match, e.g. .PS.</param>
        public static void DeleteFiles(DirectoryInfo directory, params string[] extensions)
        {
            var files = new List<FileInfo>();

            foreach (string ext in extensions)
            {
                // The wildcard can also match names whose extension only begins with ext, so the
                // Where keeps exact, case-insensitive matches; ext must include the dot, e.g.
                // ".ps".
                files.AddRange(directory.GetFiles("*" + ext).Where(p => p.Extension.Equals(ext, StringComparison.CurrentCultureIgnoreCase)).ToArray());;
            }

            if (files == null)
            {
                return;
            }

            foreach (FileInfo file in files)
            {
                // Resetting attributes lets read-only files be deleted, since File.Delete throws
                // on a read-only file.
                file.Attributes = FileAttributes.Normal;
                File.Delete(file.FullName);
            }
        }

        #region Validity

        public static bool IsVideoTypeSupported(string fileExtension)
        {
            // Lowercasing makes ".MP4" match ".mp4"; a null extension throws
            // NullReferenceException, and "mp4" without the dot returns false.
            fileExtension = fileExtension.ToLower();

            List<string> supportedExtensions = new List<string>() { ".ps", ".ts", ".mpg", ".mpeg", ".mp2", ".mpg2", ".mpeg2", ".mp4", ".mpg4", ".mpeg4", ".h264", ".vob", ".mt2s", ".m2ts" };

            if (supportedExtensions.Contains(fileExtension))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        #region String formatting / manipulation

        public static string RemoveSpecialCharacters(string input)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in input)
            {
                // Keeps only ASCII letters, digits and underscore, e.g. "a-b c_1!" gives "abc_1";
                // accented letters are dropped too.
                if ((c >= '0' && c <= '9') || (c >= 'A' && c <= 'Z') || (c >= 'a' && c <= 'z') || c == '_')
                    sb.Append(c);
            }

            return sb.ToString();
        }

        public static string StripPunctuation(this string s)
        {
            var sb = new StringBuilder();
            foreach (char c in s)
            {
                // Char.IsPunctuation excludes symbols, so "a-b+c!" gives "ab+c".
                if (!Char.IsPunctuation(c))
                    sb.Append(c);
            }

            return sb.ToString();
        }

        [Conditional("DEBUG")]
        public static void WriteExceptionToFile(Exception ex, string path = "C:\\Temp\\error_log.txt")
        {
            var fileInfo = new FileInfo(path);
            // Missing directories on the path are created before writing. Each entry is the local
            // time in the current culture's "G" format, followed by the message and stack trace on
            // their own lines.
            if (!Directory.Exists(fileInfo.DirectoryName))
            {
                Directory.CreateDirectory(fileInfo.DirectoryName);
            }
            if (File.Exists(path))
            {
                using (StreamWriter w = File.AppendText(path))
                {
                    w.WriteLine(DateTime.Now.ToString("G") + Environment.NewLine +
                        ex.Message + Environment.NewLine +
                        ex.StackTrace);
                }
            }
            else
            {
                using (StreamWriter w = File.CreateText(path))
                {
                    w.WriteLine(DateTime.Now.ToString("G") + Environment.NewLine +
                        ex.Message + Environment.NewLine +
                        ex.StackTrace);
                }
            }
        }

        [Conditional("DEBUG")]
        public static void WriteToFile(string text, string path = "C:\\Temp\\log.txt")
        {
            // The directory is created first because File.AppendText and File.CreateText create
            // the file but not a missing folder; text is written as one line.
            var fileInfo = new FileInfo(path);
            if (!Directory.Exists(fileInfo.DirectoryName))
            {
                Directory.CreateDirectory(fileInfo.DirectoryName);
            }
            if (File.Exists(path))
            {
                using (StreamWriter w = File.AppendText(path))
                {
                    w.WriteLine(text);
                }
            }
            else
            {
                using (StreamWriter w = File.CreateText(path))
                {
                    w.WriteLine(text);
                }
            }
        }

        // Conforming to file geodatabase file naming conventions:
        //  Names must start with a letter or underscore.
        // Names cannot contain invalid characters.
        // Names cannot contain spaces.
        // Names cannot exceed the character limit.
        // Names cannot use reserved words.
        // Names cannot contain apostrophes.
        public static string ValidateFileGeodatabaseName(string proposedName)
        {
            // We must reserve the leading underscore for not ready shape temp file names.
            if (Char.IsNumber(proposedName, 0))
            {
                // E.g. "1abc" becomes "video_1abc"; Char.IsNumber also accepts non-ASCII numerals.
                // An empty string throws ArgumentOutOfRangeException here and null throws
                // ArgumentNullException.
                proposedName = "video_" + proposedName;
            }


            // Remove leading and trailing spaces.
            char[] space = new char[] { ' ' };
            proposedName = proposedName.Trim(space);

            // Remove all invalid characters.
            var sb = new StringBuilder();
            foreach (char c in proposedName)
            {
                // Works like RemoveSpecialCharacters but also keeps '.', so "my video.ts" becomes
                // "myvideo.ts"; spaces and apostrophes fall out here.
                if ((c >= '0' && c <= '9') || 
                    (c >= 'A' && c <= 'Z') || 
                    (c >= 'a' && c <= 'z') || 
                    c == '.' || 
                    c == '_')
                {
                    sb.Append(c);
                }
            }

            // Returns an empty string when no allowed characters remain.
            return sb.ToString();
        }
        #endregion
    }
}
