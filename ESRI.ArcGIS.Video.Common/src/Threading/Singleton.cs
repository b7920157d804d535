/*
 * Lazy value built once on first access, with thread-safe initialization from either constructor.
 */
using System;

namespace ESRI.ArcGIS.Video.Common.Threading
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
