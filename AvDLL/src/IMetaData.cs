/*
 * Read-only view of one metadata entry's description, type and value.
 */
using System;

namespace AvDLL
{
    public interface IMetaData
    {
        string Description { get; }
        Type SystemType { get; }
        Object Value { get; }
    }
}
