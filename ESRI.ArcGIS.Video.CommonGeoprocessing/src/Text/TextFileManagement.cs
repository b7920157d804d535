/*
 * Appends one line of text to a file, creating missing parent directories and the file itself
 * first.
 */
using System.IO;

namespace ESRI.ArcGIS.Video.CommonGeoprocessing.Text
{
    public static class TextFileManagement
    {
        public static void WriteStringFile(string text, string path)
        {
            var fileInfo = new System.IO.FileInfo(path);
            // CreateDirectory builds every missing level of the parent path.
            if (!Directory.Exists(fileInfo.DirectoryName))
            {
                Directory.CreateDirectory(fileInfo.DirectoryName);
            }
            // AppendText keeps existing content, while CreateText starts the file.
            if (File.Exists(path))
            {
                using (var sw = File.AppendText(path))
                {
                    sw.WriteLine(text);
                }
            }
            else
            {
                using (var sw = File.CreateText(path))
                {
                    sw.WriteLine(text);
                }
            }
        }
    }
}
