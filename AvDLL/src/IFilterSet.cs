/*
 * Set of byte-array keys with add, remove and membership operations.
 */
using System;

namespace AvDLL
{
    public interface IFilterSet
    {
        void AddAll(byte[][] keys);
        void Add(byte[] key);
        void Remove(byte[] key);
        Boolean Contains(byte[] key);
        void RemoveAll();
    }
}
