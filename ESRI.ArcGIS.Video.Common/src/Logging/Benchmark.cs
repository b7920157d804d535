/*
 * Measures one interval with process-wide static state and appends it to a text file. Start and
 * End stamp the current local time, Span is the difference between them, and WriteResults appends
 * it as whole milliseconds.
 */
using System;
using System.IO;

namespace ESRI.ArcGIS.Video.Common.Logging
{
  public class Benchmark
  {
    static DateTime startDate = DateTime.MinValue;
    static DateTime endDate = DateTime.MinValue;

    public static TimeSpan Span
    {
      get { return (endDate.Subtract(startDate)); }
    }

    public static void Start()
    {
      startDate = DateTime.Now;
    }

    public static void End()
    {
      endDate = DateTime.Now;
    }

    public static double GetSeconds()
    {
      // Returns 0 until End has run once; if Start never ran, Span counts from DateTime.MinValue.
      return (endDate == DateTime.MinValue) ?
        0 :
        Span.TotalSeconds;
    }

    public static void WriteResults(string path = @"C:\Temp\log.txt")
    {
      FileInfo fileInfo = new FileInfo(path);
      // Creates any missing folders on the path, so writing does not fail on an absent directory.
      if (!Directory.Exists(fileInfo.DirectoryName)) { Directory.CreateDirectory(fileInfo.DirectoryName); }

      if (File.Exists(path))
      {
        using (StreamWriter sw = File.AppendText(path))
        {
          // The cast truncates, so 1234.9 ms is written as 1234. The extra NewLine leaves a blank
          // line after each entry.
          sw.WriteLine((long)Span.TotalMilliseconds + Environment.NewLine);
        }
      }
      else
      {
        using (StreamWriter sw = File.CreateText(path))
        {
          sw.WriteLine((long)Span.TotalMilliseconds + Environment.NewLine);
        }
      }
    }
  }
}
