using System.IO;

namespace ESRI.ArcGIS.Video.Common.Extensions
{
    public static class StreamExtensions
    {
        /// <summary>
        /// Copies the rest of the stream into the file, replacing the file when it exists.
        /// </summary>
        public static void WriteToFile(this Stream stream, FileInfo file)
        {
            using (var fileStream = file.Create())
            {
                stream.CopyTo(fileStream);
            }
        }
    }
}
