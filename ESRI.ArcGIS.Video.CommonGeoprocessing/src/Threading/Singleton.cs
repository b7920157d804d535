/*
 * Thread-safe Lazy wrapper: passing true selects full locking, so the factory or default
 * constructor runs only once.
 */
using System;

// ReSharper disable once CheckNamespace
namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Threading
{
    public class Singleton<TItem> : Lazy<TItem> where TItem : class
    {
        public Singleton(Func<TItem> newInstance) : base(newInstance, true)
        {
        }

        public Singleton() : base(true)
        {
        }
    }
}
