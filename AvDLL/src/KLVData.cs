using System;

namespace AvDLL
{
    /// <summary>
    /// One parsed KLV entry: its universal key, the name the engine gave it, and its decoded value
    /// with the type that value is held as.
    /// </summary>
    public class KLVData : IMetaData
    {
        public byte[] Key { get; set; }
        public string Description { get; set; }
        public Type SystemType { get; set; }
        public Object Value { get; set; }
    }
}
