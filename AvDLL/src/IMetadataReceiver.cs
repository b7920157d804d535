/*
 * Source kinds and the callback delivering decoded metadata entries with their source object.
 */
using System;

namespace AvDLL
{
    [Flags]
    public enum MetadataSourceType
    {
        /// <summary>
        /// Being zero, SOURCE_KLV is the default value of this enum.
        /// </summary>
        SOURCE_KLV = 0,
        SOURCE_ESD = 1,
    }

    public interface IMetadataReceiver
    {
        void Receive(MetaData[] entries,
                     MetadataSourceType srcType,
                     Object metadataSource);
    }
}
