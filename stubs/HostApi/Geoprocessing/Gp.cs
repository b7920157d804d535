// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Geoprocessing): only the members this project calls.
using System;
using System.Globalization;
using System.IO;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geodatabase;

namespace ESRI.ArcGIS.Geoprocessing
{
    public enum esriGPParameterDirection
    {
        esriGPParameterDirectionInput = 1,
        esriGPParameterDirectionOutput
    }

    public enum esriGPParameterType
    {
        esriGPParameterTypeRequired = 1,
        esriGPParameterTypeOptional,
        esriGPParameterTypeDerived
    }

    public interface IGPSchema { }

    public interface IGPFeatureSchema { }

    public class GPFeatureSchemaClass : IGPFeatureSchema, IGPSchema { }

    public interface IGPEnvironmentManager { }

    public interface IEnumGPEnvironment { }

    public interface IGPParameter
    {
        string Name { get; }
        string DisplayName { get; }
        IGPValue Value { get; }
        IGPDataType DataType { get; }
        IGPDomain Domain { get; }
        esriGPParameterDirection Direction { get; }
        esriGPParameterType ParameterType { get; }
        bool HasBeenValidated { get; }
    }

    public interface IGPParameterEdit3
    {
        string Name { set; }
        string DisplayName { set; }
        IGPValue Value { set; }
        IGPDataType DataType { set; }
        IGPDomain Domain { set; }
        esriGPParameterDirection Direction { set; }
        esriGPParameterType ParameterType { set; }
        IGPSchema Schema { set; }
        string Category { set; }
    }

    public class GPParameterClass : IGPParameter, IGPParameterEdit3
    {
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public IGPValue Value { get; set; }
        public IGPDataType DataType { get; set; }
        public IGPDomain Domain { get; set; }
        public esriGPParameterDirection Direction { get; set; }
        public esriGPParameterType ParameterType { get; set; }
        public IGPSchema Schema { get; set; }
        public string Category { get; set; }
        public bool HasBeenValidated { get; set; }
    }

    public interface IGPFunction
    {
        string Name { get; }
        string DisplayName { get; }
        IArray ParameterInfo { get; }
        bool IsLicensed();
        IGPMessages Validate(IArray paramvalues, bool updateValues, IGPEnvironmentManager envMgr);
        void Execute(IArray paramvalues, ITrackCancel trackcancel, IGPEnvironmentManager envMgr, IGPMessages message);
    }

    public interface IGPFunction2 : IGPFunction { }

    public interface IGPFunctionFactory
    {
        string Name { get; }
        IGPFunction GetFunction(string name);
        IGPName GetFunctionName(string name);
        IEnumGPName GetFunctionNames();
    }

    public interface IGPName
    {
        string Name { get; set; }
        string DisplayName { get; set; }
        string Description { get; set; }
        IGPFunctionFactory Factory { get; set; }
    }

    public interface IGPFunctionName
    {
        esriProductCode MinimumProduct { get; set; }
    }

    public class GPFunctionNameClass : IGPFunctionName, IGPName
    {
        public esriProductCode MinimumProduct { get; set; }
        public string Name { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public IGPFunctionFactory Factory { get; set; }
    }

    public interface IEnumGPName
    {
        void Reset();
        IGPName Next();
    }

    /// <summary>A list of tool names that can also be walked with Next.</summary>
    public class EnumGPNameClass : ArrayClass, IEnumGPName
    {
        private int position;

        public void Reset() { position = 0; }

        public IGPName Next() { return position < Count ? (IGPName)get_Element(position++) : null; }
    }

    public interface IGPUtilities
    {
        IGPValue UnpackGPValue(object gpParameterOrValue);
        IGPMessages InternalValidate(IArray parameters, IArray paramvalues, bool updateValues, bool validateOutputs, IGPEnvironmentManager envMgr);
        bool Exists(IGPValue value);
        IDataset OpenDataset(IGPValue value);
    }

    public interface IGPUtilities3 : IGPUtilities
    {
        IDatasetName CreateFeatureClassName(string catalogPath);
    }

    public class GPUtilitiesClass : IGPUtilities3
    {
        /// <summary>The name of the feature class at a path: the last part names it, the rest names its workspace.</summary>
        public IDatasetName CreateFeatureClassName(string catalogPath)
        {
            return new FeatureClassNameClass
            {
                Name = Path.GetFileName(catalogPath),
                WorkspaceName = new WorkspaceNameClass { PathName = Path.GetDirectoryName(catalogPath), Type = esriWorkspaceType.esriLocalDatabaseWorkspace, WorkspaceFactoryProgID = "esriDataSourcesGDB.FileGDBWorkspaceFactory" }
            };
        }

        public IGPValue UnpackGPValue(object gpParameterOrValue)
        {
            IGPParameter parameter = gpParameterOrValue as IGPParameter;
            return parameter != null ? parameter.Value : gpParameterOrValue as IGPValue;
        }

        /// <summary>
        /// Checks each value against its parameter's definition: required values, numbers, input
        /// files and folders that must exist, and the parameter's domain. The message at each
        /// index belongs to the parameter at that index.
        /// </summary>
        public IGPMessages InternalValidate(IArray parameters, IArray paramvalues, bool updateValues, bool validateOutputs, IGPEnvironmentManager envMgr)
        {
            GPMessagesClass messages = new GPMessagesClass();
            for (int i = 0; i < paramvalues.Count; i++)
            {
                IGPParameter parameter = (IGPParameter)parameters.get_Element(i);
                messages.AddMessage(string.Empty);
                string error = ValidateValue(parameter, UnpackGPValue(paramvalues.get_Element(i)));
                if (error != null)
                {
                    messages.ReplaceError(i, 1, parameter.DisplayName + ": " + error);
                }
                GPParameterClass validated = paramvalues.get_Element(i) as GPParameterClass;
                if (validated != null)
                {
                    validated.HasBeenValidated = true;
                }
            }
            return messages;
        }

        /// <summary>Whether the file or folder that the value names is there.</summary>
        public bool Exists(IGPValue value)
        {
            // Only files and folders count in this stub, so a feature class inside a geodatabase
            // gives false, while the host's utilities check the dataset itself.
            string path = value.GetAsText();
            return File.Exists(path) || Directory.Exists(path);
        }

        public IDataset OpenDataset(IGPValue value)
        {
            // This stub always throws; the host opens the dataset the value names.
            throw NoEngine.Error("IGPUtilities.OpenDataset");
        }

        private static string ValidateValue(IGPParameter parameter, IGPValue value)
        {
            if (value == null || value.IsEmpty())
            {
                return parameter.ParameterType == esriGPParameterType.esriGPParameterTypeRequired ? "Value is required" : null;
            }

            string text = value.GetAsText();
            bool input = parameter.Direction == esriGPParameterDirection.esriGPParameterDirectionInput;
            double number;
            if (parameter.DataType is GPLongTypeClass && !long.TryParse(text, out long whole))
                return "Value is not an integer";
            if (parameter.DataType is GPDoubleTypeClass && !double.TryParse(text, out number))
                return "Value is not a number";
            if (parameter.DataType is GPBooleanTypeClass && !bool.TryParse(text, out bool flag))
                return "Value is not true or false";
            if (input && parameter.DataType is DataSourcesFile.DEFileTypeClass && !File.Exists(text))
                return "File does not exist";
            if (input && parameter.DataType is DataSourcesFile.DEFolderTypeClass && !Directory.Exists(text))
                return "Folder does not exist";

            GPCodedValueDomainClass coded = parameter.Domain as GPCodedValueDomainClass;
            if (coded != null && !coded.Codes.ContainsKey(text))
                return "Value is not a member of " + string.Join(" | ", coded.Codes.Keys);
            GPFileDomainClass files = parameter.Domain as GPFileDomainClass;
            if (files != null && !files.Types.Exists(t => string.Equals("." + t, Path.GetExtension(text), StringComparison.OrdinalIgnoreCase)))
                return "File type is not one of " + string.Join(", ", files.Types);
            GPNumericDomainClass range = parameter.Domain as GPNumericDomainClass;
            if (range != null && double.TryParse(text, out number)
                && ((range.Low.HasValue && number < range.Low.Value)
                    || (range.High.HasValue && (range.HighInclusive ? number > range.High.Value : number >= range.High.Value))))
                return "Value is out of range";
            return null;
        }
    }

    public class GeoProcessor : GeoProcessorClass { }

    public interface IBasicGeoprocessor
    {
        ITable Dissolve(ITable inputTable, bool useSelected, string dissolveField, string summaryFields, IDatasetName outputName);
    }

    public class BasicGeoprocessorClass : IBasicGeoprocessor
    {
        public ITable Dissolve(ITable inputTable, bool useSelected, string dissolveField, string summaryFields, IDatasetName outputName)
        {
            // This stub always throws; the host runs the dissolve and returns the output table.
            throw NoEngine.Error("IBasicGeoprocessor.Dissolve");
        }
    }
}
