using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    /// <summary>
    ///     Extensions methods on <see cref="DirectoryInfo" />.
    /// </summary>
    public static class FileSystemInfoExtensions
    {
        #region Fields
        /// <summary>
        /// The regex is built on first use and then shared by every call; Lazy makes that first
        /// build thread-safe.
        /// </summary>
        private static readonly Lazy<Regex> InvalidFileNameRegex = new Lazy<Regex>(() => CreateRegex(Path.GetInvalidFileNameChars()));

        /// <summary>
        /// Path characters are a smaller set than file name characters, so separators and colons
        /// pass this regex.
        /// </summary>
        private static readonly Lazy<Regex> InvalidPathNameRegex = new Lazy<Regex>(() => CreateRegex(Path.GetInvalidPathChars()));
        #endregion

        /// <summary>
        ///     Returns a new <see cref="FileInfo" /> instance which uses the given filename
        ///     combined to a base directory.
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

            string path = Path.Combine(parent.FullName, filename);
            return new FileInfo(path);
        }

        /// <summary>
        ///     Returns a new <see cref="DirectoryInfo" /> instance which uses the given directory
        ///     leaves combined to a base directory.
        /// </summary>
        public static DirectoryInfo GetDirectory(this DirectoryInfo parent, params string[] names)
        {
            // Unlike GetFile, a null parent raises NullReferenceException here, so callers
            // catching ArgumentNullException will not see it.
            if (parent == null)
            {
                throw new NullReferenceException("parent cannot be null.");
            }

            // A null names array is not checked and fails on Length; an empty array returns the
            // same parent instance.
            if (names.Length == 0)
            {
                return parent;
            }

            // Each name is joined in turn, so a rooted name discards everything before it, and a
            // name like ".." is kept as written.
            string path = names.Aggregate(parent.FullName, Path.Combine);
            return new DirectoryInfo(path);
        }

        private static Regex CreateRegex(char[] chars)
        {
            // Regex.Escape escapes the characters that would break the character class, so the set
            // can be placed inside brackets.
            var pattern = new string(chars);
            string escaped = Regex.Escape(pattern);
            // The + makes one run of bad characters a single match, so "a<>b" becomes "a_b" with
            // the default replacement.
            string stringRegex = string.Format("[{0}]+", escaped);
            return new Regex(stringRegex, RegexOptions.Compiled);
        }

        /// <summary>
        ///     Returns true if the path has no invalid characters, otherwise false.
        /// </summary>
        public static bool IsValidPathName(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            // The result is true when no invalid character is found, which matches what
            // the method name suggests.
            return InvalidPathNameRegex.Value.Matches(path).Count == 0;
        }

        /// <summary>
        ///     Returns a path with all invalid characters replaced.
        /// </summary>
        public static string MakeValidPathName(string path, string replacement = "_")
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            // Because runs are replaced as a whole, the result can be shorter than the input.
            return InvalidPathNameRegex.Value.Replace(path, replacement);
        }

        /// <summary>
        ///     Returns true if the filename contains no invalid characters, otherwise false.
        /// </summary>
        public static bool IsValidFileName(string path)
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            // The result is false when the name contains a forbidden character, for example "a:b".
            return InvalidFileNameRegex.Value.Matches(path).Count == 0;
        }

        /// <summary>
        ///     Returns a path with all invalid characters replaced.
        /// </summary>
        public static string MakeValidFileName(string path, string replacement = "_")
        {
            if (path == null)
            {
                throw new ArgumentNullException("path", "Path is null.");
            }

            if (path.Length == 0)
            {
                throw new ArgumentException("Path is empty.", "path");
            }

            string path1 = RemoveInvalidFileNameChars(path);
            path1.Truncate(260);
            return InvalidFileNameRegex.Value.Replace(path, replacement);
        }

        /// <summary>
        ///     Removes any and all characters from a string that are not permitted as
        ///     file or path names.
        /// </summary>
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

            var searchChars =
                new StringBuilder(new string(Path.GetInvalidFileNameChars()) + new string(Path.GetInvalidPathChars()));
            // This regex is built on every call, and each forbidden character is removed one at a
            // time without any replacement.
            var regex = new Regex(string.Format("[{0}]", Regex.Escape(searchChars.ToString())));
            return regex.Replace(value, "");
        }

        /// <summary>
        ///     Truncates a value for use in local filenames.
        /// </summary>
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

            // A maxLength of zero or less gives an empty string or an exception from Substring,
            // since it is not checked.
            if (value.Length > maxLength)
            {
                return value.Substring(0, maxLength);
            }
            return value;
        }

        /// <summary>
        ///     Removes any and all characters in a supplied charlist
        /// </summary>
        /// <param name="str">extension method param</param>
        /// <param name="toExclude">list of char to exclude</param>
        /// <returns>the stripped string</returns>
        public static string RemoveChars(this string str, System.Collections.Generic.IEnumerable<char> toExclude)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < str.Length; i++)
            {
                char c = str[i];
                // Each character does a linear search of toExclude, so the cost is the length of
                // str times the size of the set; a null str or toExclude throws.
                if (!toExclude.Contains(c))
                {
                    sb.Append(c);
                }
            }

            return sb.ToString();
        }
    }
}
