/*
 * Builds FileInfo and DirectoryInfo objects under a parent directory, and checks or cleans strings
 * against the platform's invalid file-name and path characters. Two lazily created regexes, each
 * made by CreateRegex from one character set, are shared by the IsValid and MakeValid methods.
 * RemoveInvalidFileNameChars instead builds its own regex from both sets on every call. Every
 * string helper except RemoveChars rejects null with ArgumentNullException and empty input with
 * ArgumentException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions
{
    public static class FileSystemInfoExtensions
    {
        /// <summary>
        /// Lazy defers compiling each regex until its Value is first read, and the default Lazy
        /// mode lets only one thread build it.
        /// </summary>
        private static Lazy<Regex> InvalidFileNameRegex = new Lazy<Regex>(() => CreateRegex(Path.GetInvalidFileNameChars()));
        private static Lazy<Regex> InvalidPathNameRegex = new Lazy<Regex>(() => CreateRegex(Path.GetInvalidPathChars()));

        /// <summary>
        /// Gets a file within the directory.
        /// </summary>
        public static FileInfo GetFile(this DirectoryInfo parent, string filename)
        {
            if (parent == null)
            {
                throw new ArgumentNullException("parent", "parent cannot be null.");
            }

            if (string.IsNullOrEmpty(filename))
            {
                throw new ArgumentNullException("filename", "filename cannot be null or empty.");
            }

            // If filename is a rooted path, Path.Combine returns it alone and parent is ignored.
            string path = Path.Combine(parent.FullName, filename);
            return new FileInfo(path);
        }

        public static DirectoryInfo GetDirectory(this DirectoryInfo parent, params string[] names)
        {
            if (parent == null)
            {
                // Unlike GetFile, a null parent here raises NullReferenceException.
                throw new NullReferenceException("parent cannot be null.");
            }

            if (names.Length == 0)
            {
                // With no names the same parent instance comes back rather than a new
                // DirectoryInfo.
                return parent;
            }

            // Folds each name onto the running path from left to right, e.g. parent "C:\data" with
            // names "a", "b" gives "C:\data\a\b"; a rooted name restarts the path from itself.
            string path = names.Aggregate(parent.FullName, Path.Combine);
            return new DirectoryInfo(path);
        }

        private static Regex CreateRegex(char[] chars)
        {
            string reservedChars = new string(chars);
            string escapedChars = Regex.Escape(reservedChars);
            // The "+" makes a run of consecutive invalid characters a single match, so "a<>b"
            // becomes "a_b" with the default replacement, not "a__b".
            string reservedCharsPattern = string.Format("[{0}]+", escapedChars);

            return new Regex(reservedCharsPattern, RegexOptions.Compiled);
        }

        public static bool IsValidPathName(this string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            // Only whether the count is zero matters; "a<>b" gives one match and so false.
            int badCharCount = InvalidPathNameRegex.Value.Matches(path).Count;
            bool isValid = badCharCount == 0;
            return isValid;
        }

        public static string MakeValidPathName(this string path, string replacement = "_")
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            string validPath = InvalidPathNameRegex.Value.Replace(path, replacement);
            return validPath;
        }
        
        public static bool IsValidFileName(this string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            // The file-name set includes the directory separator, so "dir/file" fails here while
            // it can pass IsValidPathName.
            int badCharCount = InvalidFileNameRegex.Value.Matches(path).Count;
            bool isValid = badCharCount == 0;
            return isValid;
        }

        public static string MakeValidFileName(this string path, string replacement = "_")
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            // The result of this line is discarded; the returned string comes only from the next
            // line, which applies the file-name-character regex to the original input.
            Truncate(RemoveInvalidFileNameChars(path), 260);
            string validPath = InvalidFileNameRegex.Value.Replace(path, replacement);
            return validPath;
        }

        public static string RemoveInvalidFileNameChars(this string value)
        {
            if (value == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (value.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            // Joins both character sets; repeated characters in the class do no harm. The class
            // has no "+" and matches are deleted, so "a<>b" becomes "ab".
            var builder = new StringBuilder(new string(Path.GetInvalidFileNameChars())
                          + new string(Path.GetInvalidPathChars()));

            var r = new Regex(string.Format("[{0}]", Regex.Escape(builder.ToString())));
            
            return r.Replace(value, "");
        }

        public static string Truncate(this string value, int maxLength)
        {
            if (value == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (value.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            // A maxLength of 0 returns an empty string; a negative maxLength makes Substring throw
            // ArgumentOutOfRangeException.
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }
            return value;
        }

        /// <summary>
        /// No argument checks: a null str throws NullReferenceException at str.Length.
        /// toExclude.Contains runs once per character, so a lazily produced sequence is enumerated
        /// anew each time.
        /// </summary>
        public static string RemoveChars(this string str, IEnumerable<char> toExclude)
        {
            var sb = new StringBuilder();

            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                if (!toExclude.Contains(c))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
    }
}
