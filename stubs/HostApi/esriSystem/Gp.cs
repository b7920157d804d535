// Stand-in for the desktop GIS host API (ESRI.ArcGIS.esriSystem): only the members this project calls.
using System.Collections.Generic;

namespace ESRI.ArcGIS.esriSystem
{
    public interface IArray
    {
        int Count { get; }
        IList<object> Element { get; }
        object get_Element(int index);
        void Add(object unk);
    }

    public class ArrayClass : IArray
    {
        private readonly List<object> elements = new List<object>();

        public int Count { get { return elements.Count; } }

        public IList<object> Element { get { return elements; } }

        public object get_Element(int index) { return elements[index]; }

        public void Add(object unk) { elements.Add(unk); }
    }

    public interface FileNames : IFileNames { }

    public interface ITrackCancel
    {
        bool CancelOnKeyPress { set; }
        bool CancelOnClick { set; }
        bool Continue();
        void Cancel();
    }

    public interface IStepProgressor
    {
        int MinRange { get; set; }
        int MaxRange { get; set; }
        int Position { get; set; }
        int StepValue { get; set; }
        string Message { get; set; }
        void Step();
        void Show();
        void Hide();
    }

    /// <summary>The host's cancel tracker, which is also the step progressor of the running tool.</summary>
    public class CancelTrackerClass : ITrackCancel, IStepProgressor
    {
        private bool cancelled;

        public bool CancelOnKeyPress { get; set; }
        public bool CancelOnClick { get; set; }
        /// <summary>
        /// Continue turns false only after Cancel in this stub; CancelOnKeyPress and CancelOnClick
        /// are only stored, while the host also cancels on a key press or click when they are set.
        /// </summary>
        public bool Continue() { return !cancelled; }
        public void Cancel() { cancelled = true; }

        public int MinRange { get; set; }
        public int MaxRange { get; set; }
        public int Position { get; set; }
        public int StepValue { get; set; }
        public string Message { get; set; }
        public bool Visible { get; private set; }
        public void Step() { Position += StepValue; }
        public void Show() { Visible = true; }
        public void Hide() { Visible = false; }
    }

    public enum esriProductCode
    {
        esriProductCodeStandard = 1
    }

    public enum esriLicenseProductCode
    {
        esriLicenseProductCodeBasic = 1,
        esriLicenseProductCodeStandard,
        esriLicenseProductCodeAdvanced,
        esriLicenseProductCodeArcView,
        esriLicenseProductCodeArcEditor,
        esriLicenseProductCodeArcInfo
    }

    public enum esriLicenseExtensionCode
    {
        esriLicenseExtensionCode3DAnalyst = 1,
        esriLicenseExtensionCodeDigitalVideo,
        esriLicenseExtensionCodeImageAnalysis,
        esriLicenseExtensionCodeImageAnalyst,
        esriLicenseExtensionCodeImageExt,
        esriLicenseExtensionCodeVideo
    }

    public enum esriLicenseStatus
    {
        esriLicenseAvailable = 1,
        esriLicenseUnavailable
    }

    public interface IAoInitialize
    {
        esriLicenseProductCode InitializedProduct();
        esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode);
        esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode);
    }

    /// <summary>
    /// The host's licensing. Here no product is ever initialized and every product and extension
    /// is unavailable; nothing can switch that.
    /// </summary>
    public class AoInitializeClass : IAoInitialize
    {
        /// <summary>
        /// Gives 0, which names no product code in this stub; the host returns the product it was
        /// initialized with.
        /// </summary>
        public esriLicenseProductCode InitializedProduct() { return default(esriLicenseProductCode); }

        public esriLicenseStatus IsProductCodeAvailable(esriLicenseProductCode productCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }

        public esriLicenseStatus IsExtensionCodeAvailable(esriLicenseProductCode productCode, esriLicenseExtensionCode extensionCode)
        {
            return esriLicenseStatus.esriLicenseUnavailable;
        }
    }
}
