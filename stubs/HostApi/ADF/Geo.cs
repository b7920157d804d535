// Stand-in for the desktop GIS host API (ESRI.ArcGIS.ADF): only the members this project calls.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ESRI.ArcGIS.ADF
{
    /// <summary>Releases the COM objects handed to it when it is disposed; other objects are only dropped.</summary>
    public class ComReleaser : IDisposable
    {
        private readonly List<object> managed = new List<object>();

        public void ManageLifetime(object o)
        {
            if (o != null)
            {
                managed.Add(o);
            }
        }

        public void Dispose()
        {
            foreach (object o in managed)
            {
                if (Marshal.IsComObject(o))
                {
                    Marshal.FinalReleaseComObject(o);
                }
            }
            managed.Clear();
        }
    }
}
