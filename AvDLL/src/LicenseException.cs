using System;

namespace AvDLL
{
    /// <summary>
    /// Thrown when a licence cannot be read or the engine refuses it.
    /// </summary>
    public class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}
