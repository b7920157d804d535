using System.Collections.Generic;
using System.Runtime.InteropServices;
using ESRI.ArcGIS.Geodatabase;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Enums;

namespace ESRI.ArcGIS.Video.Base.Controller
{
    public partial class MetadataGeodatabaseArchive2
    {
        /// <summary>
        /// Inserts one feature per metadata item: the camera point for the platform class, the frame
        /// center for the target class and the frame outline for the outline class, with the
        /// metadata values, the time stamps and the video source.
        /// </summary>
        private static bool WriteFeatures(IEnumerable<MetadataInfo2> itemsToArchive,
                                          IFeatureClass featureClass,
                                          IDictionary<string, int> fieldIndexes,
                                          VideoRecordingType featureClassArchiveType,
                                          bool correctGeometry,
                                          string videoPath)
        {
            // Insert(true) buffers inserts, so rows may not reach the table until Flush below.
            IFeatureCursor featureCursor = featureClass.Insert(true);
            try
            {
                // FindField returns -1 for a missing field. Each optional field is looked up once
                // here, and its write is skipped when absent.
                int unixTimeStampField = featureClass.Fields.FindField(_unixTimeStampFieldName);
                int unixTimeStampEsriField = featureClass.Fields.FindField(_unixTimeStampEsriFieldName);
                int videoPathField = featureClass.Fields.FindField(_videoPathFieldName);

                foreach (var metadataInfo in itemsToArchive)
                {
                    IFeatureBuffer featureBuffer = featureClass.CreateFeatureBuffer();

                    // The archive type picks the geometry. Only the outline takes the
                    // correctGeometry flag.
                    switch (featureClassArchiveType)
                    {
                        case VideoRecordingType.Platform:
                            featureBuffer.Shape = metadataInfo.CreateCameraPointGeometry();
                            break;
                        case VideoRecordingType.Target:
                            featureBuffer.Shape = metadataInfo.CreateFrameCenterPointGeometry();
                            break;
                        case VideoRecordingType.Outline:
                            featureBuffer.Shape = metadataInfo.CreateFrameOutlinePolygonGeometry(correctGeometry);
                            break;
                    }

                    AssignFeatureValues(featureBuffer, metadataInfo, fieldIndexes);

                    // With no timestamp, both time fields stay unset, whatever fields the class
                    // has.
                    if (metadataInfo.Timestamp.HasValue)
                    {
                        if (unixTimeStampField != -1)
                        {
                            // The same instant goes into two fields: here as text in the MISB
                            // format string.
                            featureBuffer.set_Value(unixTimeStampField, metadataInfo.Timestamp.Value.ToString(_unixTimeStampMISBFormatting));
                        }
                        if (unixTimeStampEsriField != -1)
                        {
                            // And here as the raw timestamp value.
                            featureBuffer.set_Value(unixTimeStampEsriField, metadataInfo.Timestamp.Value);
                        }
                    }

                    if (videoPathField != -1)
                    {
                        featureBuffer.set_Value(videoPathField, videoPath);
                    }

                    featureCursor.InsertFeature(featureBuffer);
                }

                // Writes out the buffered rows. An exception before this point skips it, and the
                // finally still releases the cursor.
                featureCursor.Flush();
                return true;
            }
            finally
            {
                // Releases the cursor's runtime wrapper even when an insert throws.
                if (Marshal.IsComObject(featureCursor))
                {
                    Marshal.ReleaseComObject(featureCursor);
                }
            }
        }
    }
}
