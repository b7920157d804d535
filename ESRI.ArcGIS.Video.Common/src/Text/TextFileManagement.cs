/*
 * Writes text as one line to a file, creating missing folders, appending when the file exists and
 * creating it otherwise.
 */
using System;
using System.IO;

namespace ESRI.ArcGIS.Video.Common.Text
{
  public static class TextFileManagement
  {
    public static void WriteStringFile(string text, String path)
    {
      FileInfo fileInfo = new FileInfo(path);
      // Creates every missing folder on the path before the write.
      if (!Directory.Exists(fileInfo.DirectoryName)) { Directory.CreateDirectory(fileInfo.DirectoryName); }

      if (File.Exists(path))
      {
        using (StreamWriter sw = File.AppendText(path))
        {
          sw.WriteLine(text);
        }
      }
      else
      {
        using (StreamWriter sw = File.CreateText(path))
        {
          sw.WriteLine(text);
        }
      }
    }
  }
}
