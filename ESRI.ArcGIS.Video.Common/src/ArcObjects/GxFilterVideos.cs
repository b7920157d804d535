/*
 * Limits a catalog browse dialog to video files, matched by extension. The constructor gives each
 * extension a leading dot and builds the description text from the list. CanDisplayObject and
 * CanChooseObject both compare an item's extension with that list, ignoring case, and a match
 * passes only if the item is valid. Folders are also listed so the user can navigate.
 */
using System.IO;
using System.Linq;
using ESRI.ArcGIS.Catalog;

namespace ESRI.ArcGIS.Video.Common.ArcObjects
{
  public class GxFilterVideos : IGxObjectFilter
  {
    public static readonly VideoFileTypes[] DefaultVideoFileDescriptions =
    {
      new VideoFileTypes("H264","H.264 Video File"),
      new VideoFileTypes("MPEG4","MPEG-4 File"),
      new VideoFileTypes("MPG4","MPEG-4 File"),
      new VideoFileTypes("MP4","MPEG-4 File"),
      new VideoFileTypes("MT2S","MT2S"),
      new VideoFileTypes("PS","MPEG-2 Program Stream"),
      new VideoFileTypes("TS","MPEG-2 Transport Stream"),
      new VideoFileTypes("MPEG2","MPEG-2 File"),
      new VideoFileTypes("MPG2","MPEG-2 File"),
      new VideoFileTypes("MP2","MPEG-2 File"),
      new VideoFileTypes("MPEG","MPEG File"),
      new VideoFileTypes("MPG","MPEG File"),
      new VideoFileTypes("VOB","ESD File")
    };

    /// <summary>
    /// Static initializers run in declaration order, so this field must stay below
    /// DefaultVideoFileDescriptions, or Select would run on a null array.
    /// </summary>
    public static readonly string[] DefaultVideoFileExtensions =
      DefaultVideoFileDescriptions.Select(v => v.Extension).ToArray();

    public GxFilterVideos() : this(DefaultVideoFileExtensions)
    {
    }

    public GxFilterVideos(params string[] extensions)
    {
      // Extensions may be given with or without a dot: "mp4" and ".mp4" both become ".mp4".
      FileExtensionsWithDot = extensions.Select(ext => ext.StartsWith(".") ? ext : "." + ext).ToArray();
      var wildcardExtensions = FileExtensionsWithDot.Select(ext => "*" + ext).ToArray();
      var explicitFileExtensions = string.Join(", ", wildcardExtensions);
      // With the single extension "ts" this gives "Video Filter(*.ts)"; several extensions are
      // joined with ", " inside the parentheses.
      Description = Name + "(" + explicitFileExtensions + ")";
    }

    public class VideoFileTypes
    {
      public VideoFileTypes(string extension, string description)
      {
        Extension = extension;
        Description = description;
      }

      public string Extension { get; set; }
      public string Description { get; set; }
    }

    #region IGxObjectFilter Implementation

    public bool CanChooseObject(IGxObject gxObject, ref esriDoubleClickResult result)
    {
      foreach (var ext in FileExtensionsWithDot)
      {
        // Path.GetExtension keeps the dot, so "clip.Ts" yields ".Ts", which matches ".TS" once
        // both are upper-cased; a name with no extension yields an empty string and never matches.
        if (ext.ToUpper() == Path.GetExtension(gxObject.Name).ToUpper())
        {
          // A name with a matching extension can be chosen only if the catalog reports the object
          // as valid.
          return gxObject.IsValid;
        }
      }
      return false;
    }

    public bool CanDisplayObject(IGxObject gxObject)
    {
      if (gxObject is IGxFolder) { return true; }
      foreach(var ext in FileExtensionsWithDot)
      {
        if (ext.ToUpper() == Path.GetExtension(gxObject.Name).ToUpper())
        {
          return gxObject.IsValid;
        }
      }
      return false;
    }

    public bool CanSaveObject(IGxObject location, string newObjectName, ref bool objectAlreadyExists)
    {
      return true;  // permissive
    }

    public string Description { get; private set; }
    public string Name
    {
      get { return "Video Filter"; }
    }

    #endregion

    private string[] FileExtensionsWithDot { get; set; }
  }
}
