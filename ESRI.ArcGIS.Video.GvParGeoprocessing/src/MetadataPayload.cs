/*
 * Holds the decoded metadata items for one timestamp and frees the unmanaged raw buffer that each
 * item points to.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using AlteZo;

namespace ESRI.ArcGIS.Video.GvParGeoprocessing.Controller
{
    class MetadataPayload
    {
        public long timestamp;
        public List<DecodedMetadataItem_s> items;

        public MetadataPayload(long timestamp)
        {
            this.timestamp = timestamp;
            this.items = new List<DecodedMetadataItem_s>();
        }

        public void Dispose()
        {
            foreach (DecodedMetadataItem_s item in this.items)
            {
                // Buffers are released with FreeHGlobal, so they must have been allocated with
                // AllocHGlobal; zero pointers are skipped and the list is left unchanged.
                if (item.raw != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(item.raw);
                }
            }
        }
    }
}
