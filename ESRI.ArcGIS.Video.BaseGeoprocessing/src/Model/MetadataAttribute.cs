using System;
using System.Linq;
using System.Text.RegularExpressions;

using ESRI.ArcGIS.Video.CommonGeoprocessing.Enums;
using ESRI.ArcGIS.Video.CommonGeoprocessing.Functions;

namespace ESRI.ArcGIS.Video.BaseGeoprocessing.Model
{
    public class MetadataAttribute
    {
        #region Public Properties

        public string ESD { get; set; }
        public string ESDName { get; set; }
        public string Format { get; set; }
        public MetaDataUID Identifier { get; set; }
        public string LDSName { get; set; }
        public string MappedUDS { get; set; }
        public string ShortName { get; set; }
        public object ReturnValue { get; set; }
        public Type SystemType { get; set; }
        public string Tag { get; set; }
        public string UDS { get; set; }
        public string UDSName { get; set; }
        public string Units { get; set; }
        public object Value { get; set; }

        public string Description
        {
            get
            {
                return description;
            }
            set
            {
                description = value;
                // The field name is rebuilt on every set, so it always follows the latest
                // description; there is no separate setter for it.
                SetEsriFieldName(description);
            }
        }
        public string EsriFieldName
        {
            get
            {
                return this.esriFieldName;
            }
        }
        #endregion

        #region Private Properties
        private string description;
        private string esriFieldName;

        /// <summary>
        /// Returns false for null, empty or non-letter-first input and leaves the field name
        /// untouched; otherwise rewrites it in place through the ref parameter.
        /// </summary>
        private bool IsEsriFieldNameValid(ref string fieldName)
        {
            if (String.IsNullOrEmpty(fieldName))
            {
                return false;
            }

            // The first letter of the metadata tag must be an alpha character.
            if (!char.IsLetter(Enumerable.First(fieldName)))
            {
                return false;
            }

            // Geodatabase field names are kept to 30 characters, so longer tag names are
            // shortened to show up as layer fields.
            fieldName = fieldName.Replace('-', ' ');
            // Remove all double white spaces.
            fieldName = Regex.Replace(fieldName, @"\s+", " ");
            // The length check runs on the space-separated form, so the mapped names below are
            // matched before underscores are added.
            if (fieldName.Length > 30)
            {
                fieldName = TruncateFieldNameToThirtyCharacters(fieldName);
            }
            fieldName = fieldName.Replace(' ', '_');
            // Field names only support A-Z, a-z, 0-9 and _ (underscore).
            fieldName = GeneralFunctions.RemoveSpecialCharacters(fieldName);
            return true;
        }

        private void SetEsriFieldName(string description)
        {
            if (IsEsriFieldNameValid(ref description))
            {
                this.esriFieldName = description;
                return;
            }
            // An invalid description clears the field name instead of keeping the previous one.
            this.esriFieldName = "";
        }

        /// <summary>
        /// Expects input longer than 30 characters; the default branch would throw on anything
        /// shorter.
        /// </summary>
        private string TruncateFieldNameToThirtyCharacters(string input)
        {
            switch (input)
            {
                // Known long descriptions get abbreviations that keep their meaning instead of a
                // blind cut.
                case "Target Location Covariance Matrix":
                    input = "Target_Loc_Covariance_Matrix";
                    break;
                case "Alternate Platform Ellipsoid Height":
                    input = "Alt_Platform_Ellipsoid_Height";
                    break;
                case "Frame Center Height Above Ellipsoid":
                    input = "Frame_Ctr_Height_Abv_Ellipsoid";
                    break;
                case "Classifying Country or Releasing Instructions Country Coding Method":
                    input = "Class_Ctry_Releasing_Instruct";
                    break;
                case "Classifying Country and Releasing Instructions Country Coding Method":
                    input = "Class_Ctry_Releasing_Instruct";
                    break;
                case "Offset Corner Longitude Point 1":
                    input = "Offset_Corner_Long_Point_1";
                    break;
                case "Offset Corner Longitude Point 2":
                    input = "Offset_Corner_Long_Point_2";
                    break;
                case "Offset Corner Longitude Point 3":
                    input = "Offset_Corner_Long_Point_3";
                    break;
                case "Offset Corner Longitude Point 4":
                    input = "Offset_Corner_Long_Point_4";
                    break;
                case "Sensor Relative Elevation Angle":
                    input = "Sensor_Relative_Elev_Angle";
                    break;
                case "Sensor Horizontal Field of View":
                    input = "Sensor_Horizontal_Fld_of_View";
                    break;
                default:
                    // Cuts to the first 30 characters, which can end on a space that later becomes
                    // a trailing underscore.
                    input = input.Substring(0, 30);
                    break;
            }
            return input;
        }

        #endregion
    }
}
