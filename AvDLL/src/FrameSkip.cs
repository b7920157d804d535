/*
 * Frame skipping flags; SKIP_NONKEY has the value 2.
 */
using System;

namespace AvDLL
{
    [Flags]
    public enum FrameSkip
    {
        SKIP_NONE = 0,
	    SKIP_NONKEY = 1<<1,
    }
}
