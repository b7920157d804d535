/*
 * Extends a list with lookup by name: the string indexer returns the first INamed element whose
 * Name matches, also searching elements that are themselves IndexOfNames<INamed> lists.
 */
using System.Collections.Generic;

namespace ESRI.ArcGIS.Video.GvPar.Controller
{
    public class IndexOfNames<T> : List<T>
    {
        public IndexOfNames() : base() { }
        public object this[string name]
        {
            get
            {
                foreach (var e in this)
                {
                    if (e is INamed)
                    {
                        if (((INamed)e).Name == name)
                            return e;
                        else if (e is IndexOfNames<INamed>)
                        {
                            // Searches the nested list recursively and returns its match, or keeps
                            // scanning when it finds none.
                            var ion = e as IndexOfNames<INamed>;
                            var o = ion[name];
                            if (o != null)
                                return o;
                        }
                    }
                }
                // No match gives default(T), which is null when T is a reference type.
                return default(T);
            }
        }
    }
}
