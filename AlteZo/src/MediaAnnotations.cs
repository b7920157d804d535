using System;

namespace AlteZo
{
    /// <summary>
    /// The annotations of a processor, held by the native handle the processor returns. The
    /// processor owns the native side, so Dispose only lets go of the handle.
    /// </summary>
    public class MediaAnnotations
    {
        private IntPtr cannotations;

        public MediaAnnotations(IntPtr ptr)
        {
            this.cannotations = ptr;
        }

        public void Dispose()
        {
            this.cannotations = IntPtr.Zero;
        }
    }
}
