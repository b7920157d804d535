/*
 * Wraps ArcObjects field-error enumerations, feature and row cursors, and field collections as
 * lazy sequences. It also validates a field set against a workspace and copies row values into a
 * dictionary. The GetEnumerator methods are iterators, so nothing runs until enumeration starts,
 * and a null source yields an empty sequence. The code never resets the source, so enumerating a
 * cursor-based sequence a second time continues from wherever the first pass stopped.
 */
#region Reference

using System;
using System.Collections.Generic;
using ESRI.ArcGIS.Video.CommonGeoprocessing.ArcObjects;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Geodatabase;
using Microsoft.Win32;

#endregion

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Extensions
{
    public static class GeodatabaseExtensions
    {
        public static IEnumerable<IFieldError> GetEnumerator(this IEnumFieldError enumFieldError)
        {
            if (enumFieldError == null)
            {
                yield break;
            }

            IFieldError fieldError;
            // Enumeration ends at the first null returned by Next.
            while ((fieldError = enumFieldError.Next()) != null)
            {
                yield return fieldError;
            }
        }

        public static IEnumerable<IFeature> GetEnumerator(this IFeatureCursor cursor)
        {
            if (cursor == null)
            {
                yield break;
            }

            IFeature feature;
            while ((feature = cursor.NextFeature()) != null)
            {
                yield return feature;
            }
        }

        public static IEnumerable<IRow> GetEnumerator(this ICursor cursor)
        {
            if (cursor == null)
            {
                yield break;
            }

            IRow row;
            while ((row = cursor.NextRow()) != null)
            {
                yield return row;
            }
        }

        public static IEnumerable<IField> GetEnumerator(this IFields fields)
        {
            if (fields != null)
            {
                // FieldCount is read again before each step.
                for (int i = 0; i < fields.FieldCount; i++)
                {
                    yield return fields.Field[i];
                }
            }
        }

        public static bool ValidateFields(this IFields fields, IWorkspace workspace, out IEnumFieldError enumFieldError, out IFields validatedFields)
        {
            if (fields == null)
            {
                throw new NullReferenceException("The argument fields cannot be null.");
            }
            if (workspace == null)
            {
                throw new NullReferenceException("The argument workspace cannot be null.");
            }

            var checker = new FieldChecker { ValidateWorkspace = workspace };
            checker.Validate(fields, out enumFieldError, out validatedFields);
            // Returns true only when FieldChecker gave back no error enumeration.
            return enumFieldError == null;
        }

        public static int CopyTo(this IFeature feature, string[] keys, IDictionary<string, object> dictionary)
        {
            IRow row = feature;
            return row.CopyTo(keys, dictionary);
        }

        public static int CopyTo(this IRow row, string[] keys, IDictionary<string, object> dictionary)
        {
            // A null row returns 0 before keys and dictionary are checked.
            if (row == null)
            {
                return 0;
            }

            if (keys == null || keys.Length == 0)
            {
                throw new ArgumentException("Keys must be non-empty.");
            }

            if (dictionary == null)
            {
                throw new ArgumentException("Dictonary is null.");
            }

            var count = 0;
            // Keys are matched to field values by position: keys[i] takes row.Value[i]. With keys
            // {"A", "", "C"} and values {1, 2, null}, only A=1 is written, yet the count is 2
            // because both non-empty keys are counted; an empty key skips its index. Existing
            // entries with the same name are overwritten.
            for (int i = 0; i < keys.Length; i++)
            {
                if (!string.IsNullOrEmpty(keys[i]))
                {
                    string name = keys[i];
                    object value = row.Value[i];
                    if (value != null)
                    {
                        dictionary[name] = value;
                    }
                    count++;
                }

            }
            return count;
        }
    }
}
