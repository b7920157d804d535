using System;

namespace AlteZo
{
    /// <summary>
    /// Thrown when the media library reports a failure or refuses a call.
    /// </summary>
    public class MediaException : Exception
    {
        public MediaException()
            : base("The media library reported a failure.")
        {
        }
    }
}
