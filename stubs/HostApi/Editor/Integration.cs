// Stand-in for the desktop GIS host API (ESRI.ArcGIS.Editor): only the members this project calls.
namespace ESRI.ArcGIS.Editor
{
    public enum esriEditState
    {
        esriStateNotEditing,
        esriStateEditing,
        esriStateEditingUnfocused
    }

    public interface IEditor
    {
        esriEditState EditState { get; }
        void StartOperation();
        void StopOperation(string menuText);
    }
}
