// Stand-in for the Office shared interop (Microsoft.Office.Core): only the members the bookmark export calls.
namespace Microsoft.Office.Core
{
    public enum MsoTriState
    {
        msoTrue,
        msoFalse,
        msoTriStateMixed
    }

    public class Assistant
    {
        public bool On { get; set; }

        public bool Visible { get; set; }
    }
}
