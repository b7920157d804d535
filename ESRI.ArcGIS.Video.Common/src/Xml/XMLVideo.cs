/*
 * Reads video entries from XML, one per "video" element under the root, keeping the text of each
 * "path" child; ReadVideoXML sets only Path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace ESRI.ArcGIS.Video.Common.Xml
{
  public class XMLVideo
  {
    public string Path { get; set; }
    public string UnixTimeStamp { get; set; }

    public TimeSpan GetUnixTimeStampPropertyAsTimeSpan()
    {
      TimeSpan date = new TimeSpan();
      long temp;
      if (long.TryParse(UnixTimeStamp, out temp))
      {
        // The stored number is read as 100-nanosecond ticks, so "10000000" gives one second.
        // Unparsable or null text gives TimeSpan.Zero.
        date = TimeSpan.FromTicks(temp);
      }
      return date;
    }

    public DateTime FromUnixTime(long unixTime)
    {
      var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
      // Treats unixTime as milliseconds after the Unix epoch in UTC, so 1000 gives one second past
      // it.
      return epoch.AddMilliseconds(unixTime);
    }

    public static List<XMLVideo> ReadVideoXML(XDocument xDocument)
    {
      // A "video" element without a "path" child, or a document without a root, throws
      // NullReferenceException.
      List<XMLVideo> result = xDocument.Root.Elements("video").Select(x => new XMLVideo { Path = x.Element("path").Value }).ToList();
      // Returns null, not an empty list, when there are no "video" elements.
      if (result != null && result.Count > 0)
      {
        return result;
      }
      else
      {
        return null;
      }
    }
  }
}
