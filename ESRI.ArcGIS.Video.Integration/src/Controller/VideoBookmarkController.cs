using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;
using System.Xml.Linq;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.esriSystem;
using ESRI.ArcGIS.Geometry;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Extensions;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.Model;
using log4net;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Application = Microsoft.Office.Interop.PowerPoint.Application;
using Path = System.IO.Path;
using Size = System.Windows.Size;
using TextBox = System.Windows.Controls.TextBox;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    /// <summary>
    /// Controller for the bookmarks of one video item. It holds the bookmark collection, a filtered
    /// view over it, the bookmark positions in milliseconds for binding, and the latest frame
    /// metadata used for slide notes. It derives from DependencyObject so BookmarksDoubleCollection
    /// can be a dependency property.
    /// </summary>
    public class VideoBookmarkController : DependencyObject, IVideoBookmarkController, INotifyPropertyChanged,
                                           IDisposable
    {
        #region Protected Event Methods

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot leave it null.
        /// </summary>
        protected virtual void FireOnSeekToSelectedBookmark(EventArgs args)
        {
            var handler = OnSeekToSelectedBookmark;
            if (handler != null) handler(this, args);
        }

        #endregion

        #region ESRI.ArcGIS.Video.Base.Controller.IVideoBookmarkController Members

        /// <summary>
        /// Playback is paused so the elapsed time read is the frame on screen. The rate and state
        /// are read first so that a playing video resumes at the same speed.
        /// </summary>
        public void AddBookmark()
        {
            try
            {
                var controller = videoItem.VideoMasterController;
                var rate = controller.VideoPlayerController.Rate;
                var videoState = controller.VideoState;
                controller.VideoPlayerController.Pause();

                // The filter is cleared so the new bookmark is in the view and the scroll below
                // can reach it.
                ClearBookmarkSearch();

                // The new ID is one more than the largest numeric ID, not the count, so IDs stay
                // unique after deletions. For example, IDs 0, 1, 4 give 5, and an empty list gives
                // 0. Every existing ID must parse as an integer, or Convert throws and the
                // bookmark is not added.
                int maxID;
                if (bookmarks.Count == 0)
                    maxID = 0;
                else
                    maxID = Convert.ToInt32(bookmarks.Max(x => Convert.ToInt32(x.ID))) + 1;

                // This is a zero-padded, fixed-width form that TimeSpan.TryParse reads back
                // elsewhere in this class. For example, 1 min 5.25 s becomes "00:00:01:05.25". The
                // fixed width also makes string order match time order, which the exports rely on
                // when they sort by ElapsedTime.
                var seekToTimeStamp = controller.VideoPlayerController.ElapsedTime.ToString("dd\\:hh\\:mm\\:ss\\.ff");
                var bookmark = new VideoBookmarkInfo
                                   {
                                       ID = maxID.ToString(),
                                       Name = string.Empty,
                                       Description = string.Empty,
                                       ElapsedTime = seekToTimeStamp
                                   };
                // The timestamp comes from the latest metadata event. With no metadata yet,
                // UNIXTimeStamp is left unset.
                if (metadataInfoTimestamp.HasValue)
                    if (metadataInfoTimestamp.HasValue)
                        bookmark.UNIXTimeStamp = metadataInfoTimestamp.Value.ToString("MMM. dd, yyyy. H:mm:ss.fff");

                if (videoState.Equals(VideoState.Playing))
                {
                    controller.VideoPlayerController.Play();
                    controller.VideoPlayerController.Rate = rate;
                }

                Bookmarks.Add(bookmark);
                // The new bookmark is appended, so with no filter it is expected to be the last
                // grid item.
                BookmarkDataGrid.ScrollIntoView(BookmarkDataGrid.Items[(BookmarkDataGrid.Items.Count - 1)]);
                BookmarkDataGrid.UpdateLayout();

                // This must run after every change to Bookmarks so the millisecond list stays in
                // step.
                SyncBookmarksDoubleCollection();

                if (BookmarkDataGrid.IsEditing())
                {
                    BookmarkDataGrid.CommitEdit(DataGridEditingUnit.Row, true);
                    ClearBookmarkSearch();
                }
            }
            catch (Exception exception)
            {
                log.Error(exception.Message, exception);
            }
        }


        public void CreatePowerPointSlide(Image videoFrameImage)
        {
            try
            {
                var outputDirectory = Path.GetDirectoryName(DefaultPowerPointDirectoryAndFileName);
                var powerPointFileName = Path.GetFileName(DefaultPowerPointDirectoryAndFileName);

                CreatePowerPointSlide(outputDirectory, powerPointFileName, videoFrameImage);
            }
            catch (Exception exception)
            {
                log.Error(exception.Message, exception);
            }
        }

        public void ClearBookmarkSearch()
        {
            BookmarkCollectionView.Filter = null;
        }

        /// <summary>
        /// SelectedBookmarkInfos builds a new list on each call. Removing from bookmarks inside
        /// this loop therefore does not change the sequence being enumerated.
        /// </summary>
        public void DeleteSelectedBookmarks()
        {
            if (SelectedBookmarkInfos != null && SelectedBookmarkInfos.Count > 0)
                foreach (var videoBookmark in SelectedBookmarkInfos)
                    bookmarks.Remove(videoBookmark);

            SyncBookmarksDoubleCollection();
        }

        public void DeleteSelectedBookmark()
        {
            if (SelectedBookmarkInfo != null)
                bookmarks.Remove(SelectedBookmarkInfo);

            SyncBookmarksDoubleCollection();
        }

        /// <summary>
        /// This is the filter predicate for BookmarkCollectionView. Keywords are the
        /// whitespace-separated tokens of BookmarkFilterKeywords, uppercased. Each field is
        /// uppercased, stripped of punctuation and split on spaces and commas, and a keyword must
        /// equal a whole word. For example, "bridge" matches "The bridge." but not "bridges".
        /// </summary>
        public bool FilterBookmarkCollection(object o)
        {
            try
            {
                var bookmark = o as IVideoBookmarkInfo;
                var pattern = @"\S+";
                var regex = new Regex(pattern);
                var splitters = new[] {' ', ','};

                var matches = regex.Matches(BookmarkFilterKeywords);
                var keywords = new List<string>();
                for (var i = 0; i < matches.Count; i++)
                    keywords.Add(matches[i].Value.ToUpper());

                // If no token is found, the loop never runs and the result is false. Any
                // exception, including a null bookmark, is logged and also gives false.
                var value = false;
                foreach (var keyword in keywords)
                    if (AndOr == AndOr.OR)
                    {
                        var descriptionContainsKeyword = false;
                        var nameContainsKeyword = false;

                        if (bookmark.Description != null &&
                            GeneralFunctions.StripPunctuation(bookmark.Description.ToUpper()).Split(splitters,
                                                                                   StringSplitOptions.
                                                                                       RemoveEmptyEntries).
                                Contains(GeneralFunctions.StripPunctuation(keyword)))
                            descriptionContainsKeyword = true;

                        if (bookmark.Name != null &&
                            GeneralFunctions.StripPunctuation(bookmark.Name.ToUpper()).Split(splitters,
                                                                            StringSplitOptions.RemoveEmptyEntries).
                                Contains(GeneralFunctions.StripPunctuation(keyword)))
                            nameContainsKeyword = true;

                        // A match in the timestamp or in the elapsed time counts the same as a
                        // match in the name.
                        if (bookmark.UNIXTimeStamp != null &&
                            GeneralFunctions.StripPunctuation(bookmark.UNIXTimeStamp.ToUpper()).Split(splitters,
                                                                                     StringSplitOptions.
                                                                                         RemoveEmptyEntries).
                                Contains(GeneralFunctions.StripPunctuation(keyword)))
                            nameContainsKeyword = true;

                        if (bookmark.ElapsedTime != null &&
                            GeneralFunctions.StripPunctuation(bookmark.ElapsedTime.ToUpper()).Split(splitters,
                                                                                   StringSplitOptions.
                                                                                       RemoveEmptyEntries).
                                Contains(GeneralFunctions.StripPunctuation(keyword)))
                            nameContainsKeyword = true;


                        if (nameContainsKeyword || descriptionContainsKeyword)
                            value = true;
                    }
                    else
                    {
                        var descriptionContainsKeyword = false;
                        var nameContainsKeyword = false;

                        if (bookmark.Description != null)
                            if (GeneralFunctions.StripPunctuation(bookmark.Description.ToUpper()).Split(splitters,
                                                                                       StringSplitOptions.
                                                                                           RemoveEmptyEntries).
                                    Contains(GeneralFunctions.StripPunctuation(keyword)))
                                descriptionContainsKeyword = true;
                            else
                                descriptionContainsKeyword = false;

                        if (bookmark.Name != null)
                            if (GeneralFunctions.StripPunctuation(bookmark.Name.ToUpper()).Split(splitters,
                                                                                StringSplitOptions.RemoveEmptyEntries).
                                    Contains(GeneralFunctions.StripPunctuation(keyword)))
                                nameContainsKeyword = true;
                            else
                                nameContainsKeyword = false;


                        if (bookmark.UNIXTimeStamp != null &&
                            GeneralFunctions.StripPunctuation(bookmark.UNIXTimeStamp.ToUpper()).Split(splitters,
                                                                                     StringSplitOptions.
                                                                                         RemoveEmptyEntries).
                                Contains(GeneralFunctions.StripPunctuation(keyword)))
                            nameContainsKeyword = true;

                        if (bookmark.ElapsedTime != null &&
                            GeneralFunctions.StripPunctuation(bookmark.ElapsedTime.ToUpper()).Split(splitters,
                                                                                   StringSplitOptions.
                                                                                       RemoveEmptyEntries).
                                Contains(GeneralFunctions.StripPunctuation(keyword)))
                            nameContainsKeyword = true;

                        if (nameContainsKeyword || descriptionContainsKeyword)
                            value = true;
                        else
                        {
                            value = false;
                            break;
                        }
                    }

                return value;
            }
            catch (Exception exception)
            {
                log.Error(exception.Message, exception);
                return false;
            }
        }

        /// <summary>
        /// The extension comparison is exact and case-sensitive, so a file ending in ".CSV" is
        /// silently ignored. A cancelled dialog returns null.
        /// </summary>
        public void ImportBookmarks()
        {
            string file;

            if ((file =
                 GeneralFunctions.OpenFileDialog(".xml", "All Bookmarks Files (*.csv, *.xml)|*.csv;*.xml")) == null)
                return;


            var extension = Path.GetExtension(file);
            if (extension == ".csv")
                ImportBookmarksFromCSV(file);
            else if (extension == ".xml") ImportBookmarksFromXML(file);
        }

        /// <summary>
        /// Only ".csv" and ".xml" are written, and an empty or blank path from a cancelled dialog
        /// does nothing.
        /// </summary>
        public void SaveBookmarks()
        {
            var file =
                GeneralFunctions.SaveFileDialog("Bookmarks.csv", ".xml",
                                                "CSV (Comma Delimited) (.csv)|*.csv|XML Data (.xml)|*.xml");

            if (string.IsNullOrEmpty(file) || string.IsNullOrWhiteSpace(file))
                return;

            var extension = Path.GetExtension(file);

            if (extension == ".csv")
                SaveBookmarksToCSV(file);
            else if (extension == ".xml") SaveBookmarksToXML(file);
        }

        /// <summary>
        /// The keywords become BookmarkFilterKeywords, and a filter is installed only when they
        /// have text. The view applies the filter, and rereads the keywords, when Filter is assigned.
        /// </summary>
        public void SearchBookmarks(string keywords)
        {
            BookmarkFilterKeywords = keywords;
            if (BookmarkFilterKeywords == null || BookmarkFilterKeywords.Length == 0)
            {
                BookmarkCollectionView.Filter = null;
            }
            else
            {
                BookmarkCollectionView.Filter = FilterBookmarkCollection;
            }
        }

        /// <summary>
        /// An empty or unparseable elapsed time skips the seek, but the event is still raised.
        /// </summary>
        public void SeekToSelectedBookmark()
        {
            try
            {
                if (SelectedBookmarkInfo != null)
                {
                    var timeSpan = new TimeSpan();
                    if (SelectedBookmarkInfo.ElapsedTime.Length > 0 &&
                        TimeSpan.TryParse(SelectedBookmarkInfo.ElapsedTime, out timeSpan))
                        SeekToTimeSpan(timeSpan);

                    FireOnSeekToSelectedBookmark(null);
                }
            }
            catch (Exception exception)
            {
                log.Error(exception.Message, exception);
            }
        }

        /// <summary>
        /// The list is cleared and rebuilt from scratch, so repeated calls never duplicate entries.
        /// Each value is the bookmark position in milliseconds; for example, "00:00:01:05.25" gives
        /// 65250. Bookmarks with empty or unparseable times are skipped, so this list can be
        /// shorter than Bookmarks.
        /// </summary>
        public void SyncBookmarksDoubleCollection()
        {
            BookmarksDoubleCollection.Clear();

            foreach (var bookmark in Bookmarks)
            {
                var timeSpan = new TimeSpan();
                if (bookmark.ElapsedTime.Length > 0 && TimeSpan.TryParse(bookmark.ElapsedTime, out timeSpan))
                    BookmarksDoubleCollection.Add(Convert.ToDouble(timeSpan.TotalMilliseconds));
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// The first seek is followed by a graphics refresh, a zoom and, when scanning or marking
        /// is on, an overlay update. The state is read before Play, so a video that was paused is
        /// paused again after the second seek.
        /// </summary>
        private void SeekToTimeSpan(TimeSpan timeSpan)
        {
            videoItem.VideoMasterController.VideoPlayerController.SeekTo(timeSpan, true, true);
            videoItem.VideoGraphicsController.RefreshGraphics();
            videoItem.VideoGraphicsController.ZoomToVisibleExtent(2.2, 2.2);
            videoItem.VideoGraphicsController.ClearGraphicInfoPlatformTrail();

            if (videoItem.VideoDigitizingController.IsFeatureScanEnabled)
                videoItem.VideoDigitizingController.ShowIntersectingMapGeometryOnVideo();

            if (videoItem.VideoDigitizingController.IsMarkingEnabled)
                videoItem.VideoDigitizingController.ShowIntersectingMarksOnVideo();

            var videoState = videoItem.VideoMasterController.VideoState;
            videoItem.VideoMasterController.VideoPlayerController.Play();
            videoItem.VideoMasterController.VideoPlayerController.SeekTo(timeSpan, false, true);
            if (videoState == VideoState.Paused)
                videoItem.VideoMasterController.VideoPlayerController.Pause();
        }

        /// <summary>
        /// Each field is reset to null before it is read. A frame without a given value then never
        /// shows the value from an earlier frame in the bookmarks or slide notes built from these
        /// fields.
        /// </summary>
        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                metadataInfoTimestamp = null;
                if (e.MetadataInfo2.Timestamp.HasValue)
                    metadataInfoTimestamp = e.MetadataInfo2.Timestamp;

                cameraPoint = null;
                if (e.MetadataInfo2.CameraPoint.HasValue)
                    cameraPoint = e.MetadataInfo2.CameraPoint;

                frameCenterPoint = null;
                if (e.MetadataInfo2.FrameCenterPoint.HasValue)
                    frameCenterPoint = e.MetadataInfo2.FrameCenterPoint;

                frameCorners = null;
                if (e.MetadataInfo2.FrameCorners != null)
                    frameCorners = e.MetadataInfo2.FrameCorners;

                // TryGetAttribute may set its out value even when it fails, so the field is set
                // back to null on failure.
                if (!e.MetadataInfo2.TryGetAttribute(MetaDataUID.UID_MISSION_ID, out missionID))
                    missionID = null;

                if (!e.MetadataInfo2.TryGetAttribute(MetaDataUID.UID_SECURITY_CLASSIFICATION,
                                                     out securityClassification))
                    securityClassification = null;

                if (!e.MetadataInfo2.TryGetAttribute(MetaDataUID.UID_CLASSIFYING_COUNTRY,
                                                     out classifyingCountry))
                    classifyingCountry = null;

                if (
                    !e.MetadataInfo2.TryGetAttribute(
                        MetaDataUID.UID_RELEASING_INSTRUCTIONS,
                        out classifyingCountryReleasingInstructions))
                    classifyingCountryReleasingInstructions = null;

                if (!e.MetadataInfo2.TryGetAttribute(MetaDataUID.UID_PLATFORM_DESIGNATION,
                                                     out platformDesignation))
                    platformDesignation = null;

                if (!e.MetadataInfo2.TryGetAttribute(MetaDataUID.UID_PLATFORM_CALL_SIGN, out platformCallSign))
                    platformCallSign = null;

                if (!e.MetadataInfo2.TryGetAttribute(MetaDataUID.UID_IMAGE_SOURCE_SENSOR, out imageSourceSensor))
                    imageSourceSensor = null;
            }
            catch (Exception exception)
            {
                log.Error(exception.Message, exception);
            }
        }

        #endregion

        #region Import/Save Bookmarks Methods

        /// <summary>
        /// The first line is always treated as a header and skipped, whatever it holds. A row is
        /// imported only if it has at most four fields and its first field parses as a TimeSpan;
        /// any other row is dropped without a message. Fields are assigned by position, so a
        /// shorter row leaves the later fields unset.
        /// </summary>
        public void ImportBookmarksFromCSV(string file)
        {
            try
            {
                var lines = File.ReadAllLines(file);
                var skipFirst = false;

                foreach (var line in lines)
                    if (skipFirst)
                    {
                        var fields = line.Split(new[] {','}, StringSplitOptions.None);
                        var timeSpan = new TimeSpan();
                        TimeSpan.TryParse(fields[0], out timeSpan);

                        // A description that still holds a comma splits into a fifth field, and
                        // the row is dropped. The trailing blank line that SaveBookmarksToCSV
                        // writes has an empty first field and is dropped too.
                        if (fields.Count() <= 4 && fields[0].Length != 0 &&
                            TimeSpan.TryParse(fields[0], out timeSpan))
                        {
                            // The ID is recomputed for each row from the current bookmarks,
                            // including rows added earlier from this same file, so IDs keep
                            // increasing through the import.
                            var maxID = 0;
                            if (bookmarks.Count == 0)
                                maxID = 0;
                            else
                                maxID = Convert.ToInt32(bookmarks.Max(x => Convert.ToInt32(x.ID))) + 1;

                            var counter = 0;
                            var bookmarkInfo = new VideoBookmarkInfo();
                            bookmarkInfo.ID = maxID.ToString();
                            foreach (var field in fields)
                            {
                                switch (counter)
                                {
                                    case 0:
                                        bookmarkInfo.ElapsedTime = field;
                                        break;
                                    case 1:
                                        bookmarkInfo.UNIXTimeStamp = field;
                                        break;
                                    case 2:
                                        bookmarkInfo.Name = field;
                                        break;
                                    case 3:
                                        bookmarkInfo.Description = field;
                                        break;
                                }
                                counter++;
                            }
                            bookmarks.Add(bookmarkInfo);
                        }
                    }
                    else
                    {
                        skipFirst = true;
                    }
                BookmarkDataGrid.UpdateLayout();
                SyncBookmarksDoubleCollection();
            }
            catch (IOException exception)
            {
                log.Error(exception.Message, exception);
            }
            catch (Exception exception)
            {
                log.Error(exception.Message, exception);
            }
        }

        /// <summary>
        /// DTDs are ignored and no resolver is set, so loading the file fetches nothing outside it.
        /// Each Bookmark element must hold all four child elements; a missing one throws before
        /// anything is added, because ToList finishes before the adding loop. IDs are never read
        /// from the file and are reassigned below.
        /// </summary>
        public void ImportBookmarksFromXML(string file)
        {
            try
            {
                var readerSettings = new XmlReaderSettings {DtdProcessing = DtdProcessing.Ignore, XmlResolver = null};
                XDocument xDocument;
                using (var reader = XmlReader.Create(file, readerSettings))
                    xDocument = XDocument.Load(reader);
                var bookmarkInfoCollection = (from x in xDocument.Root.Elements("Bookmark")
                                              select new VideoBookmarkInfo
                                                         {
                                                             ElapsedTime = x.Element("ElapsedTime").Value,
                                                             UNIXTimeStamp = x.Element("TimeStamp").Value,
                                                             Name = x.Element("Name").Value,
                                                             Description = x.Element("Description").Value
                                                         }).ToList();
                foreach (var bookmarkInfo in bookmarkInfoCollection)
                {
                    var maxID = -1;
                    if (bookmarks.Count == 0)
                        maxID = 0;
                    else
                        maxID = Convert.ToInt32(bookmarks.Max(x => Convert.ToInt32(x.ID))) + 1;

                    bookmarkInfo.ID = maxID.ToString();
                    bookmarks.Add(bookmarkInfo);
                }
                // The grid and the millisecond list are refreshed only when there are bookmarks.
                if (bookmarks.Count > 0)
                {
                    BookmarkDataGrid.UpdateLayout();
                    SyncBookmarksDoubleCollection();
                }
            }
            catch (IOException exception)
            {
                log.Error(exception.Message, exception);
                MessageBox.Show("The xml is invalid.", "Import Bookmarks", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            catch (Exception exception)
            {
                log.Error(exception.Message, exception);
                MessageBox.Show("The xml is invalid.", "Import Bookmarks", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
        }

        /// <summary>
        /// Nothing is written when there are no bookmarks, so an existing file is left as it was.
        /// Commas inside values become spaces so each row keeps exactly four columns for
        /// ImportBookmarksFromCSV, and a null field becomes an empty column.
        /// </summary>
        public void SaveBookmarksToCSV(string file)
        {
            if (Bookmarks.Count == 0)
                return;

            if (file != null)
            {
                var output = string.Empty;
                output = "ElapsedTime,TimeStamp,Name,Description" + Environment.NewLine;
                // Rows are sorted by the ElapsedTime string. This matches time order only for
                // fixed-width values like those AddBookmark writes.
                foreach (var videoBookmark in from o in Bookmarks orderby o.ElapsedTime select o)
                {
                    output += videoBookmark.ElapsedTime.Replace(',', ' ');
                    if (videoBookmark.UNIXTimeStamp != null)
                        output += "," + videoBookmark.UNIXTimeStamp.Replace(',', ' ');
                    else
                        output += ",";
                    if (videoBookmark.Name != null)
                        output += "," + videoBookmark.Name.Replace(',', ' ');
                    else
                        output += ",";
                    if (videoBookmark.Description != null)
                        output += "," + videoBookmark.Description.Replace(',', ' ');
                    else
                        output += ",";
                    output += Environment.NewLine;
                }
                {
                    var writer = new StreamWriter(file);
                    writer.WriteLine(output);
                    writer.Close();
                }
            }
        }

        /// <summary>
        /// This writes the layout ImportBookmarksFromXML reads: a Bookmarks root with one Bookmark
        /// element per entry, each holding ElapsedTime, TimeStamp, Name and Description. The Video
        /// attribute is written but never read on import. Nothing is written when the list is
        /// empty.
        /// </summary>
        public void SaveBookmarksToXML(string file)
        {
            if (Bookmarks.Count == 0)
                return;

            using (var writer = XmlWriter.Create(file))
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("Bookmarks");
                writer.WriteAttributeString("Video", videoItem.VideoItemInfo.FormattedSourceUri);
                foreach (var videoBookmark in from o in Bookmarks orderby o.ElapsedTime select o)
                {
                    writer.WriteStartElement("Bookmark");
                    writer.WriteElementString("ElapsedTime", videoBookmark.ElapsedTime);
                    writer.WriteElementString("TimeStamp", videoBookmark.UNIXTimeStamp);
                    writer.WriteElementString("Name", videoBookmark.Name);
                    writer.WriteElementString("Description", videoBookmark.Description);
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }
        }

        #endregion

        #region Serialize PowerPoint Functions

        /// <summary>
        /// The scale is the smaller of the two ratios, so the image fits both bounds and keeps its
        /// aspect ratio. It can also enlarge a small image. Outputs come out as height then width,
        /// and callers must pass them in that order.
        /// </summary>
        private void ResizeAndCenterImageOnPowerPointSlide(ref BitmapImage image, double maxX, double maxY,
                                                           float powerPointSlideHeight, float powerPointSlideWidth,
                                                           out int topLeftX, out int topLeftY,
                                                           out float floatNewImageHeight, out float floatNewImageWidth)
        {
            // For example, a 1280 x 720 image with bounds 695 x 515 gives ratios 0.543 and 0.715,
            // so the scale is 0.543 and the size becomes 695 x 391. On a 720 x 540 slide the
            // centre is (360, 270), the image half-size rounds up to (348, 196), and the top left
            // is (12, 74).
            var xRatio = maxX/image.Width;
            var yRatio = maxY/image.Height;
            var ratio = xRatio < yRatio ? xRatio : yRatio;

            var newImageWidth = Convert.ToInt32(image.Width*ratio);
            var newImageHeight = Convert.ToInt32(image.Height*ratio);
            float.TryParse(newImageWidth.ToString(), out floatNewImageWidth);
            float.TryParse(newImageHeight.ToString(), out floatNewImageHeight);

            var powerPointSlideCenterX = (int) Math.Ceiling(0.5*powerPointSlideWidth);
            var powerPointSlideCenterY = (int) Math.Ceiling(0.5*powerPointSlideHeight);

            var newImageCenterX = (int) Math.Ceiling(0.5*floatNewImageWidth);
            var newImageCenterY = (int) Math.Ceiling(0.5*floatNewImageHeight);

            topLeftX = powerPointSlideCenterX - newImageCenterX;
            topLeftY = powerPointSlideCenterY - newImageCenterY;
        }


        /// <summary>
        /// Slides are appended in a fixed order: video frame, frame control, frame outline, then
        /// full extent. Every slide gets the same notes text.
        /// </summary>
        private void CreatePowerPointSlide(string outputDirectory, string powerPointFileName = "FullMotionVideo.ppt",
                                           Image videoFrameImage = null)
        {
            if (!GeneralFunctions.IsPowerPointInstalled())
            {
                MessageBox.Show("This function requires Microsoft PowerPoint.", "PowerPoint", MessageBoxButton.OK,
                                MessageBoxImage.Information);
                return;
            }

            Application powerPointApp = null;
            _Presentation powerPointPresentation = null;

            // START - Video Frame Slide Properties //
            _Slide videoFrameSlide = null;

            FileInfo videoFramePNG = null;

            BitmapImage videoFrameImageImage = null;
            // END - Video Frame Slide Properties //


            // START - Video Frame Control Slide Properties //
            _Slide videoFrameControlSlide = null;

            FileInfo videoFrameControlPNG = null;

            BitmapImage videoFrameControlImage = null;
            // END - Video Frame Control Slide Properties //


            // START - Full Extent Slide Properties //
            _Slide fullExtentSlide = null;

            FileInfo fullExtentPNG = null;

            BitmapImage fullExtentImage = null;
            // END - Full Extent Slide Properties //


            // START - Frame Outline Slide Properties //
            _Slide frameOutlineSlide = null;

            FileInfo frameOutlinePNG = null;

            BitmapImage frameOutlineImage = null;
            // END - Frame Outline Slide Properties //

            try
            {
                // If the given directory is missing, the folder of the catalog default database is
                // used instead. If that lookup fails, the temp folder is used.
                if (string.IsNullOrEmpty(outputDirectory) || !Directory.Exists(outputDirectory))
                    try
                    {
                        var gxCatalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                        outputDirectory =
                            Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.PathName);
                    }
                    catch (Exception)
                    {
                        outputDirectory = Path.GetTempPath();
                    }

                if (string.IsNullOrEmpty(powerPointFileName) || string.IsNullOrWhiteSpace(powerPointFileName) ||
                    !GeneralFunctions.IsValidFileName(powerPointFileName, false))
                    powerPointFileName = "FullMotionVideo.ppt";

                // The extension check is case-sensitive. "Report" becomes "Report.ppt", and so
                // does "Report.PPT", which becomes "Report.PPT.ppt".
                var extension = Path.GetExtension(powerPointFileName);
                if (extension != ".ppt" && extension != ".pptx")
                    powerPointFileName = powerPointFileName + ".ppt";


                var type = Type.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B"));
                powerPointApp = (Application) Activator.CreateInstance(type);
                powerPointApp.Visible = MsoTriState.msoTrue;

                try
                {
                    // ActivePresentation throws a COMException when no presentation is open. That
                    // case is not logged, and the presentation is then found or created below.
                    powerPointPresentation = powerPointApp.ActivePresentation;
                }
                catch (COMException)
                {
                }
                catch (Exception exception)
                {
                    log.Error(exception.Message, exception);
                }
                finally
                {
                    if (powerPointPresentation == null)
                    {
                        type = Type.GetTypeFromCLSID(new Guid("91493441-5A91-11CF-8700-00AA0060263B"));
                        powerPointApp = (Application) Activator.CreateInstance(type);
                        powerPointApp.Visible = MsoTriState.msoTrue;
                    }
                }

                if (powerPointPresentation == null)
                {
                    // An open presentation is matched only by an exact FullName string built the
                    // same way as this path.
                    if (File.Exists(outputDirectory + "\\" + powerPointFileName))
                    {
                        if (powerPointApp.Presentations.Count == 0)
                            powerPointPresentation =
                                powerPointApp.Presentations.Open(outputDirectory + "\\" + powerPointFileName,
                                                                 MsoTriState.msoFalse, MsoTriState.msoFalse,
                                                                 MsoTriState.msoTrue);
                        else
                            for (var i = 1; i <= powerPointApp.Presentations.Count; i++)
                                if (powerPointApp.Presentations[i].FullName ==
                                    outputDirectory + "\\" + powerPointFileName)
                                    powerPointPresentation = powerPointApp.Presentations[i];
                    }
                    else
                    {
                        // A new presentation is saved at once so that it has a Path. Every PNG
                        // below is written next to it through powerPointPresentation.Path, and an
                        // unsaved presentation gives no usable folder.
                        powerPointPresentation = powerPointApp.Presentations.Add(MsoTriState.msoTrue);

                        var writable = false;
                        try
                        {
                            powerPointPresentation.SaveAs(outputDirectory + "\\" + powerPointFileName,
                                                          PpSaveAsFileType.ppSaveAsOpenXMLPresentation,
                                                          MsoTriState.msoTriStateMixed);
                            writable = true;
                        }
                        catch (Exception exception)
                        {
                            log.Error(exception.Message, exception);
                            writable = false;
                        }

                        // When the chosen folder cannot be written, the user may save to the
                        // catalog default database folder instead. Answering No returns without
                        // adding slides; the finally block still releases the COM objects.
                        if (!writable)
                        {
                            try
                            {
                                var gxCatalogDefaultDatabase = GeneralArcObjectsFunctions.GetGxCatalogDefaultDatabase();
                                outputDirectory =
                                    Path.GetDirectoryName(gxCatalogDefaultDatabase.DefaultDatabaseNameNoValidate.
                                                              PathName);
                                if (
                                    MessageBox.Show(
                                        "You don't have permission to write to this location. Would you like to save to " +
                                        outputDirectory + " instead?", "PowerPoint", MessageBoxButton.YesNo,
                                        MessageBoxImage.Question) == MessageBoxResult.Yes)
                                    powerPointPresentation.SaveAs(outputDirectory + "\\" + powerPointFileName,
                                                                  PpSaveAsFileType.ppSaveAsOpenXMLPresentation,
                                                                  MsoTriState.msoTriStateMixed);
                                else
                                    return;
                            }
                            catch (Exception exception)
                            {
                                log.Error(exception.Message, exception);
                                return;
                            }
                        }
                    }
                }

                // Each image gets a GUID file name, so repeated calls never overwrite each other's
                // files or an existing file next to the presentation.
                var videoFrameFileName = string.Format("{0}.png", Guid.NewGuid());
                videoFramePNG = new FileInfo(powerPointPresentation.Path + "\\" + videoFrameFileName);
                videoItem.VideoMasterController.VideoImageryController.SnapFrameToFile(videoFramePNG.FullName);
                videoFrameImageImage = GeneralFunctions.GetExistingImage(videoFramePNG.FullName);


                // The frame-control slide is built only when it is enabled and an image was passed
                // in.
                if (isCreateVideoFrameControlPowerPointSlideEnabled && videoFrameImage != null)
                {
                    var videoFrameControlFileName = string.Format("{0}.png", Guid.NewGuid());
                    videoFrameControlPNG = new FileInfo(powerPointPresentation.Path + "\\" + videoFrameControlFileName);
                    GeneralFunctions.SaveImageToPNG(videoFrameImage, videoFrameControlPNG.FullName);


                    videoFrameControlImage = GeneralFunctions.GetExistingImage(videoFrameControlPNG.FullName);
                }

                if (isCreateFullExtentPowerPointSlideEnabled)
                {
                    var fullExtentFileName = string.Format("{0}.png", Guid.NewGuid());
                    fullExtentPNG = new FileInfo(powerPointPresentation.Path + "\\" + fullExtentFileName);

                    var geometryCollection = new List<WKSPoint>();
                    geometryCollection.AddRange(
                        videoItem.VideoGraphicsController.GetGraphicVertexes(false, false).ToList());
                    IEnvelope visibleExtent = null;
                    // With no graphic vertices, the extent passed to the export stays null.
                    if (geometryCollection != null && geometryCollection.Count > 0)
                        visibleExtent = GeneralArcObjectsFunctions.CalculateVisibleExtent(geometryCollection);


                    GeneralArcObjectsFunctions.CreateHiResolutionImageFromActiveView(
                        ArcMap.Document.ActiveView, visibleExtent, expandRatio: 2.2,
                        wgs84SpatialReference: wgs84SpatialReference,
                        imageExportType: ImageExportType.png,
                        outputPath: fullExtentPNG.FullName);
                    fullExtentImage = GeneralFunctions.GetExistingImage(fullExtentPNG.FullName);
                }


                if (isCreateFrameOutlinePowerPointSlideEnabled)
                {
                    var frameOutlineFileName = string.Format("{0}.png", Guid.NewGuid());
                    frameOutlinePNG = new FileInfo(powerPointPresentation.Path + "\\" + frameOutlineFileName);

                    var geometryCollection2 = new List<WKSPoint>();
                    // The four display flags are saved, then forced so the vertices come from the
                    // frame outline, centre and field of view and not the platform position. They
                    // are restored right after GetGraphicVertexes, so the user's graphics settings
                    // come back unchanged.
                    var isPlatformPositionEnabled =
                        videoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionEnabled;
                    var isFrameOutlineEnabled =
                        videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineEnabled;
                    var isFrameCenterEnabled =
                        videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterEnabled;
                    var isFieldOfViewEnabled =
                        videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFieldOfViewEnabled;

                    videoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionEnabled = false;
                    videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineEnabled = true;
                    videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterEnabled = true;
                    videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFieldOfViewEnabled = true;

                    geometryCollection2.AddRange(
                        videoItem.VideoGraphicsController.GetGraphicVertexes(true, false).ToList());

                    videoItem.VideoGraphicsController.VideoGraphicsInfo.IsPlatformPositionEnabled =
                        isPlatformPositionEnabled;
                    videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameOutlineEnabled =
                        isFrameOutlineEnabled;
                    videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFrameCenterEnabled = isFrameCenterEnabled;
                    videoItem.VideoGraphicsController.VideoGraphicsInfo.IsFieldOfViewEnabled = isFieldOfViewEnabled;

                    IEnvelope visibleExtentForFrameOutline = null;
                    if (geometryCollection2 != null && geometryCollection2.Count > 0)
                        visibleExtentForFrameOutline =
                            GeneralArcObjectsFunctions.CalculateVisibleExtent(geometryCollection2);

                    GeneralArcObjectsFunctions.CreateHiResolutionImageFromActiveView(
                        ArcMap.Document.ActiveView, visibleExtentForFrameOutline, expandRatio: 1.3,
                        wgs84SpatialReference: wgs84SpatialReference,
                        imageExportType: ImageExportType.png,
                        outputPath: frameOutlinePNG.FullName);


                    frameOutlineImage = GeneralFunctions.GetExistingImage(frameOutlinePNG.FullName);
                }


                // When the frame snapshot could not be loaded, a title-only slide carries a
                // message instead. Shapes[1] is that layout's title placeholder.
                if (videoFrameImageImage == null)
                {
                    videoFrameSlide = powerPointPresentation.Slides.Add(powerPointPresentation.Slides.Count + 1,
                                                                        PpSlideLayout.ppLayoutTitleOnly);
                    var tr = videoFrameSlide.Shapes[1].TextFrame.TextRange;
                    tr.Text = "Image not available for this frame.";
                }
                else
                {
                    videoFrameSlide = powerPointPresentation.Slides.Add(powerPointPresentation.Slides.Count + 1,
                                                                        PpSlideLayout.ppLayoutBlank);

                    float newHeight = 0;
                    float newWidth = 0;
                    var powerPointSlideHeight = videoFrameSlide.Design.SlideMaster.Height;
                    var powerPointSlideWidth = videoFrameSlide.Design.SlideMaster.Width;


                    int topLeftX;
                    int topLeftY;

                    // The 25-point reduction leaves a 12.5-point margin on each side along the
                    // limiting axis, because the image is centred.
                    ResizeAndCenterImageOnPowerPointSlide(ref videoFrameImageImage, powerPointSlideWidth - 25,
                                                          powerPointSlideHeight - 25, powerPointSlideHeight,
                                                          powerPointSlideWidth, out topLeftX, out topLeftY, out newHeight,
                                                          out newWidth);

                    videoFrameSlide.Shapes.AddPicture(videoFramePNG.FullName, MsoTriState.msoFalse, MsoTriState.msoTrue,
                                                      topLeftX, topLeftY, newWidth, newHeight);
                }

                if (isCreateVideoFrameControlPowerPointSlideEnabled && videoFrameControlImage != null)
                {
                    videoFrameControlSlide = powerPointPresentation.Slides.Add(powerPointPresentation.Slides.Count + 1,
                                                                               PpSlideLayout.ppLayoutBlank);


                    float newHeight = 0;
                    float newWidth = 0;
                    // All slides share the slide master, so the first slide's size holds for every
                    // slide.
                    var powerPointSlideHeight = videoFrameSlide.Design.SlideMaster.Height;
                    var powerPointSlideWidth = videoFrameSlide.Design.SlideMaster.Width;

                    int topLeftX;
                    int topLeftY;

                    ResizeAndCenterImageOnPowerPointSlide(ref videoFrameControlImage, powerPointSlideWidth - 25,
                                                          powerPointSlideHeight - 25, powerPointSlideHeight,
                                                          powerPointSlideWidth,
                                                          out topLeftX, out topLeftY, out newHeight,
                                                          out newWidth);


                    videoFrameControlSlide.Shapes.AddPicture(videoFrameControlPNG.FullName, MsoTriState.msoFalse,
                                                             MsoTriState.msoTrue,
                                                             topLeftX, topLeftY, newWidth, newHeight);
                }

                if (isCreateFrameOutlinePowerPointSlideEnabled)
                {
                    frameOutlineSlide = powerPointPresentation.Slides.Add(powerPointPresentation.Slides.Count + 1,
                                                                          PpSlideLayout.ppLayoutBlank);

                    float newHeight = 0;
                    float newWidth = 0;
                    var powerPointSlideHeight = videoFrameSlide.Design.SlideMaster.Height;
                    var powerPointSlideWidth = videoFrameSlide.Design.SlideMaster.Width;


                    int topLeftX;
                    int topLeftY;

                    ResizeAndCenterImageOnPowerPointSlide(ref frameOutlineImage, powerPointSlideWidth - 25,
                                                          powerPointSlideHeight - 25, powerPointSlideHeight,
                                                          powerPointSlideWidth, out topLeftX, out topLeftY,
                                                          out newHeight, out newWidth);

                    frameOutlineSlide.Shapes.AddPicture(frameOutlinePNG.FullName, MsoTriState.msoFalse,
                                                        MsoTriState.msoTrue,
                                                        topLeftX, topLeftY, newWidth, newHeight);
                }

                if (isCreateFullExtentPowerPointSlideEnabled)
                {
                    fullExtentSlide = powerPointPresentation.Slides.Add(powerPointPresentation.Slides.Count + 1,
                                                                        PpSlideLayout.ppLayoutBlank);

                    float newHeight = 0;
                    float newWidth = 0;
                    var powerPointSlideHeight = videoFrameSlide.Design.SlideMaster.Height;
                    var powerPointSlideWidth = videoFrameSlide.Design.SlideMaster.Width;


                    int topLeftX;
                    int topLeftY;

                    ResizeAndCenterImageOnPowerPointSlide(ref fullExtentImage, powerPointSlideWidth - 25,
                                                          powerPointSlideHeight - 25, powerPointSlideHeight,
                                                          powerPointSlideWidth, out topLeftX, out topLeftY,
                                                          out newHeight, out newWidth);

                    fullExtentSlide.Shapes.AddPicture(fullExtentPNG.FullName, MsoTriState.msoFalse, MsoTriState.msoTrue,
                                                      topLeftX, topLeftY, newWidth, newHeight);
                }


                var slideNoteText = string.Empty;
                if (videoItem.VideoItemInfo.FormattedSourceUri != null)
                {
                    slideNoteText += "Source: " + videoItem.VideoItemInfo.FormattedSourceUri + Environment.NewLine +
                                     Environment.NewLine;
                }


                // Live streams have no fixed end, so the elapsed and end time line is left out for
                // them.
                if (!videoItem.VideoItemInfo.IsLiveStream)
                    slideNoteText += "Elapsed Time: " + string.Copy(String.Format("{0} / {1}",
                                                                                  videoItem.VideoMasterController.
                                                                                      VideoPlayerController.
                                                                                      ElapsedTime.ToString(
                                                                                          "dd\\:hh\\:mm\\:ss"),
                                                                                  videoItem.VideoMasterController.
                                                                                      VideoPlayerController.
                                                                                      EndTime.ToString(
                                                                                          "dd\\:hh\\:mm\\:ss"))) +
                                     Environment.NewLine;

                if (metadataInfoTimestamp.HasValue && metadataInfoTimestamp.HasValue)
                    slideNoteText += "UNIX Time Stamp: " +
                                     metadataInfoTimestamp.Value.ToString("MMM. dd, yyyy. H:mm:ss.fff") +
                                     Environment.NewLine + Environment.NewLine;
                else
                    slideNoteText += "UNIX Time Stamp: No metadata available for this frame." + Environment.NewLine +
                                     Environment.NewLine;

                if (!string.IsNullOrEmpty(missionID))
                    slideNoteText += "Mission ID: " + missionID + Environment.NewLine;

                if (!string.IsNullOrEmpty(securityClassification))
                    slideNoteText += "Security Classification: " + securityClassification + Environment.NewLine;

                if (!string.IsNullOrEmpty(classifyingCountry))
                    slideNoteText += "Classifying Country: " + classifyingCountry + Environment.NewLine;

                if (!string.IsNullOrEmpty(classifyingCountryReleasingInstructions))
                    slideNoteText += "Releasing Instructions: " + classifyingCountryReleasingInstructions +
                                     Environment.NewLine;

                if (!string.IsNullOrEmpty(platformDesignation))
                    slideNoteText += "Platform Designation: " + platformDesignation + Environment.NewLine;

                if (!string.IsNullOrEmpty(platformCallSign))
                    slideNoteText += "Platform Call Sign: " + platformCallSign + Environment.NewLine;

                if (!string.IsNullOrEmpty(imageSourceSensor))
                    slideNoteText += "Image Source Sensor: " + imageSourceSensor + Environment.NewLine;

                slideNoteText += Environment.NewLine;

                // X is longitude and Y latitude in WGS84. The point needs that spatial reference
                // so the MGRS conversion treats it as geographic. Five decimals of a degree is
                // about one metre, and MGRS is asked for 5 digits.
                if (cameraPoint.HasValue && cameraPoint.HasValue)
                {
                    var point = new PointClass
                                    {
                                        X = (cameraPoint.Value.X),
                                        Y = (cameraPoint.Value.Y)
                                    };
                    ((IPoint) point).SpatialReference = wgs84SpatialReference;
                    var conversionMGRS = (IConversionMGRS) point;
                    var result = conversionMGRS.CreateMGRS(5, true, esriMGRSModeEnum.esriMGRSMode_Automatic);

                    slideNoteText += "Platform: Longitude, Latitude: " +
                                     Math.Round(cameraPoint.Value.X, 5) + ", " +
                                     Math.Round(cameraPoint.Value.Y, 5) +
                                     Environment.NewLine +
                                     "Military Grid Reference System (MGRS): " + result + Environment.NewLine +
                                     Environment.NewLine;
                }
                else
                {
                    slideNoteText += "Platform: No metadata available for this frame." + Environment.NewLine +
                                     Environment.NewLine;
                }

                if (frameCenterPoint.HasValue && frameCenterPoint.HasValue)
                {
                    var point = new PointClass
                                    {
                                        X = (frameCenterPoint.Value.X),
                                        Y = (frameCenterPoint.Value.Y)
                                    };
                    ((IPoint) point).SpatialReference = wgs84SpatialReference;
                    var conversionMGRS = (IConversionMGRS) point;
                    var result = conversionMGRS.CreateMGRS(5, true, esriMGRSModeEnum.esriMGRSMode_Automatic);

                    slideNoteText += "Frame Center: " + Environment.NewLine + "Longitude, Latitude: " +
                                     Math.Round(frameCenterPoint.Value.X, 5) + ", " +
                                     Math.Round(frameCenterPoint.Value.Y, 5) +
                                     Environment.NewLine +
                                     "Military Grid Reference System (MGRS): " + result + Environment.NewLine +
                                     Environment.NewLine;
                }
                else
                {
                    slideNoteText += "Frame Center: No metadata available for this frame." + Environment.NewLine +
                                     Environment.NewLine;
                }

                // Corner labels follow index order clockwise from the upper left. A corner past
                // index 3 gets no label.
                if (frameCorners != null && frameCorners.Count() > 0)
                {
                    slideNoteText += "Frame Corners: " + Environment.NewLine;

                    for (var i = 0; i < frameCorners.Count(); i++)
                    {
                        var point = frameCorners[i];

                        var thePoint = new PointClass
                                           {
                                               X = (point.X),
                                               Y = (point.Y)
                                           };
                        ((IPoint) thePoint).SpatialReference = wgs84SpatialReference;
                        var conversionMGRS = (IConversionMGRS) thePoint;
                        var result = conversionMGRS.CreateMGRS(5, true, esriMGRSModeEnum.esriMGRSMode_Automatic);


                        var corner = string.Empty;
                        switch (i)
                        {
                            case 0:
                                corner = "Upper Left - ";
                                break;
                            case 1:
                                corner = "Upper Right - ";
                                break;
                            case 2:
                                corner = "Lower Right - ";
                                break;
                            case 3:
                                corner = "Lower Left - ";
                                break;
                        }


                        slideNoteText += corner + "Longitude, Latitude: " +
                                         Math.Round(point.X, 5) + ", " +
                                         Math.Round(point.Y, 5) +
                                         Environment.NewLine +
                                         "Military Grid Reference System (MGRS): " + result + Environment.NewLine +
                                         Environment.NewLine;
                    }
                }
                else
                {
                    slideNoteText += "Frame Corners: No metadata available for this frame." + Environment.NewLine +
                                     Environment.NewLine;
                }

                // Bookmarks are keyed by ID here, so IDs must be unique. A duplicate makes Add
                // throw, and the catch below then closes the presentation and quits PowerPoint.
                // Bookmarks whose elapsed time is null or unparseable are left out.
                var roundedBookmarks = new Dictionary<string, TimeSpan>();
                foreach (var bookmark in Bookmarks)
                {
                    var timeSpan = new TimeSpan();
                    if (TimeSpan.TryParse(bookmark.ElapsedTime, out timeSpan))
                        roundedBookmarks.Add(bookmark.ID, timeSpan);
                }

                // The window runs 2 min 30 s either side of the current position, with strict
                // bounds. At 00:10:00 it takes bookmarks from just after 00:07:30 to just before
                // 00:12:30, and one at exactly 00:07:30 is excluded.
                var minTimeSpan = videoItem.VideoMasterController.VideoPlayerController.ElapsedTime -
                                  new TimeSpan(0, 0, 2, 30, 0);
                var maxTimeSpan = videoItem.VideoMasterController.VideoPlayerController.ElapsedTime +
                                  new TimeSpan(0, 0, 2, 30, 0);

                var roundedBookmarkCollection = from b in roundedBookmarks
                                                where b.Value > minTimeSpan && b.Value < maxTimeSpan
                                                orderby b.Value
                                                select b;

                var roundedBookmarksText = string.Empty;
                IVideoBookmarkInfo selectedBookmark = null;
                foreach (var item in roundedBookmarkCollection)
                {
                    // Every key came from Bookmarks, so First always finds a match.
                    selectedBookmark = Bookmarks.Where(b => b.ID == item.Key).First();
                    if (selectedBookmark != null)
                        roundedBookmarksText += "UNIX Time Stamp: " + selectedBookmark.UNIXTimeStamp +
                                                Environment.NewLine +
                                                "Elapsed Time: " +
                                                selectedBookmark.ElapsedTime + Environment.NewLine + "Name: " +
                                                selectedBookmark.Name +
                                                Environment.NewLine + "Description: " + selectedBookmark.Description +
                                                Environment.NewLine + Environment.NewLine;
                }

                if (roundedBookmarksText.Length > 0)
                {
                    var metaData = string.Empty;
                    if (metadataInfoTimestamp.HasValue && metadataInfoTimestamp.HasValue)
                        metaData = metadataInfoTimestamp + string.Empty;
                    else
                        metaData = videoItem.VideoMasterController.VideoPlayerController.ElapsedTime.ToString(
                            "dd\\:hh\\:mm\\:ss");

                    var countWord = "There were";
                    var bookmarkWord = "bookmarks";
                    // This is a deferred query, so each Count() runs it again over the dictionary.
                    if (roundedBookmarkCollection.Count() == 1)
                    {
                        bookmarkWord = "bookmark";
                        countWord = "There was";
                    }

                    slideNoteText += countWord + " " + roundedBookmarkCollection.Count() + " " + bookmarkWord +
                                     " within 5 minutes of the current frame: " + metaData + Environment.NewLine +
                                     Environment.NewLine + roundedBookmarksText + Environment.NewLine +
                                     Environment.NewLine;
                }


                // Shapes[2] on a notes page is the notes body placeholder.
                if (videoFrameSlide != null && videoFrameSlide.NotesPage != null)
                    videoFrameSlide.NotesPage.Shapes[2].TextFrame.TextRange.Text = slideNoteText;

                if (videoFrameControlSlide != null && videoFrameControlSlide.NotesPage != null)
                    videoFrameControlSlide.NotesPage.Shapes[2].TextFrame.TextRange.Text = slideNoteText;

                if (isCreateFrameOutlinePowerPointSlideEnabled)
                    if (frameOutlineSlide != null && frameOutlineSlide.NotesPage != null)
                        frameOutlineSlide.NotesPage.Shapes[2].TextFrame.TextRange.Text = slideNoteText;

                if (isCreateFullExtentPowerPointSlideEnabled)
                    if (fullExtentSlide != null && fullExtentSlide.NotesPage != null)
                        fullExtentSlide.NotesPage.Shapes[2].TextFrame.TextRange.Text = slideNoteText;


                // The assistant state is read and switched off. A COMException with the single
                // error code checked here is expected and not logged. If the assistant was on, it
                // is turned back on but left hidden.
                var assistantInitiallyOn = false;
                try
                {
                    assistantInitiallyOn = powerPointApp.Assistant.On;
                    powerPointApp.Assistant.On = false;
                }
                catch (COMException exception)
                {
                    if (0x80048240 != (uint) exception.ErrorCode)
                        log.Error(exception.Message, exception);
                }
                if (assistantInitiallyOn)
                {
                    powerPointApp.Assistant.On = true;
                    powerPointApp.Assistant.Visible = false;
                }

                // The PNGs are deleted only after every slide is built. AddPicture is called with
                // link-to-file off and save-with-document on, so each slide keeps an embedded copy
                // and the file can go.
                if (videoFrameImageImage != null) videoFramePNG.Delete();
                if (videoFrameControlImage != null) videoFrameControlPNG.Delete();
                if (fullExtentImage != null) fullExtentPNG.Delete();
                if (frameOutlineImage != null) frameOutlinePNG.Delete();
            }
            catch (Exception exception)
            {
                // On any failure, the images written so far are removed and the presentation and
                // application are closed, so no partial deck stays open.
                if (videoFrameImageImage != null) videoFramePNG.Delete();
                if (videoFrameControlImage != null) videoFrameControlPNG.Delete();
                if (fullExtentImage != null) fullExtentPNG.Delete();
                if (frameOutlineImage != null) frameOutlinePNG.Delete();

                if (powerPointPresentation != null) powerPointPresentation.Close();
                if (powerPointApp != null) powerPointApp.Quit();

                log.Error(exception.Message, exception);
            }
            finally
            {
                // All COM references are dropped, then collection and finalization each run twice.
                // This lets the runtime wrappers release PowerPoint objects, since the first pass
                // can leave further wrappers that only become collectable afterwards.
                videoFrameImageImage = null;
                videoFramePNG = null;
                videoFrameSlide = null;

                fullExtentImage = null;
                fullExtentPNG = null;
                fullExtentSlide = null;

                frameOutlineImage = null;
                frameOutlinePNG = null;
                frameOutlineSlide = null;

                videoFrameControlImage = null;
                videoFrameControlPNG = null;
                videoFrameControlSlide = null;

                powerPointPresentation = null;
                powerPointApp = null;


                GC.WaitForPendingFinalizers();
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.Collect();
            }
        }

        #endregion

        #region Private Variables

        private static readonly ILog log = ApplicationLog.GetLog(typeof (VideoBookmarkController));

        private readonly IVideoItem videoItem;

        private AndOr andOr;

        private ICollectionView bookmarkCollectionView;

        private ObservableCollection<IVideoBookmarkInfo> bookmarks;

        private DataGrid bookmarkDataGrid;

        private string bookmarkFilterKeywords;

        /// <summary>
        /// BindsTwoWayByDefault lets a bound control write the collection back without stating the
        /// mode.
        /// </summary>
        public static readonly DependencyProperty BookmarksDoubleCollectionProperty =
            DependencyProperty.Register("BookmarksDoubleCollection", typeof (DoubleCollection), typeof (VideoBookmarkController),
                                        new FrameworkPropertyMetadata(null,
                                                                      FrameworkPropertyMetadataOptions.
                                                                          BindsTwoWayByDefault));


        private bool isCreateFrameOutlinePowerPointSlideEnabled;

        private bool isCreateFullExtentPowerPointSlideEnabled;
        private bool isCreateVideoFrameControlPowerPointSlideEnabled;

        #endregion

        public AndOr AndOr
        {
            get { return andOr; }

            set
            {
                andOr = value;
                NotifyPropertyChanged("AndOr");
            }
        }

        /// <summary>
        /// The values are bookmark positions in milliseconds, rebuilt by
        /// SyncBookmarksDoubleCollection.
        /// </summary>
        public DoubleCollection BookmarksDoubleCollection
        {
            get { return (DoubleCollection) GetValue(BookmarksDoubleCollectionProperty); }
            set { SetValue(BookmarksDoubleCollectionProperty, value); }
        }

        public ICollectionView BookmarkCollectionView
        {
            get { return bookmarkCollectionView; }
        }

        public ObservableCollection<IVideoBookmarkInfo> Bookmarks
        {
            get { return bookmarks; }

            set
            {
                bookmarks = value;
                NotifyPropertyChanged("Bookmarks");
            }
        }

        public DataGrid BookmarkDataGrid
        {
            get { return bookmarkDataGrid; }

            set
            {
                bookmarkDataGrid = value;
                NotifyPropertyChanged("BookmarkDataGrid");
            }
        }

        public string BookmarkFilterKeywords
        {
            get { return bookmarkFilterKeywords; }

            set
            {
                bookmarkFilterKeywords = value;
                NotifyPropertyChanged("BookmarkFilterKeywords");
            }
        }

        public bool IsCreateVideoFrameControlPowerPointSlideEnabled
        {
            get { return isCreateVideoFrameControlPowerPointSlideEnabled; }

            set
            {
                isCreateVideoFrameControlPowerPointSlideEnabled = value;
                NotifyPropertyChanged("IsCreateVideoFrameControlPowerPointSlideEnabled");
            }
        }

        public bool IsCreateFrameOutlinePowerPointSlideEnabled
        {
            get { return isCreateFrameOutlinePowerPointSlideEnabled; }

            set
            {
                isCreateFrameOutlinePowerPointSlideEnabled = value;
                NotifyPropertyChanged("IsCreateFrameOutlinePowerPointSlideEnabled");
            }
        }

        public bool IsCreateFullExtentPowerPointSlideEnabled
        {
            get { return isCreateFullExtentPowerPointSlideEnabled; }

            set
            {
                isCreateFullExtentPowerPointSlideEnabled = value;
                NotifyPropertyChanged("IsCreateFullExtentPowerPointSlideEnabled");
            }
        }

        public string DefaultPowerPointDirectoryAndFileName
        {
            get { return defaultPowerPointDirectoryAndFileName; }

            set
            {
                defaultPowerPointDirectoryAndFileName = value;
                NotifyPropertyChanged("DefaultPowerPointDirectoryAndFileName");
            }
        }

        /// <summary>
        /// The selection is the view's current item. The setter ignores null and items the view
        /// does not contain.
        /// </summary>
        public IVideoBookmarkInfo SelectedBookmarkInfo
        {
            get { return BookmarkCollectionView.CurrentItem as IVideoBookmarkInfo; }

            set
            {
                if (value != null)
                    if (BookmarkCollectionView.Contains(value))
                    {
                        BookmarkCollectionView.MoveCurrentTo(value);
                        NotifyPropertyChanged("SelectedBookmarkInfo");
                    }
            }
        }


        public List<IVideoBookmarkInfo> SelectedBookmarkInfos
        {
            get
            {
                return (from bookmark in BookmarkDataGrid.SelectedItems.Cast<IVideoBookmarkInfo>()
                        select bookmark).ToList();
            }
        }


        public bool IsDescriptionVisibleInMenuItems
        {
            get { return isDescriptionVisibleInMenuItems; }

            set
            {
                isDescriptionVisibleInMenuItems = value;
                NotifyPropertyChanged("IsDescriptionVisibleInMenuItems");
            }
        }

        public event EventHandler<EventArgs> OnSeekToSelectedBookmark;

        #region Private Metadata Variables

        private WKSPointZ? cameraPoint;
        private WKSPointZ? frameCenterPoint;
        private WKSPointZ[] frameCorners;
        private DateTime? metadataInfoTimestamp;

        private string missionID;

        private string securityClassification;
        private string classifyingCountry;
        private string classifyingCountryReleasingInstructions;
        private string platformDesignation;
        private string platformCallSign;
        private string imageSourceSensor;
        private bool isDescriptionVisibleInMenuItems;

        /// <summary>
        /// This WGS84 reference is used for the MGRS conversions and for the map exports.
        /// </summary>
        private ISpatialReference wgs84SpatialReference =
            GeneralArcObjectsFunctions.GetWGS84GeographicCoordinateSystem();

        private string defaultPowerPointDirectoryAndFileName;

        #endregion

        public VideoBookmarkController(IVideoItem item)
        {
            videoItem = item;
            videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged +=
                MetadataProducer_VideoMetadataChanged;

            Bookmarks = new ObservableCollection<IVideoBookmarkInfo>();
            // The view is taken once, from this collection. Assigning a new collection to
            // Bookmarks later does not rebind it.
            bookmarkCollectionView = CollectionViewSource.GetDefaultView(Bookmarks);
            BookmarksDoubleCollection = new DoubleCollection();
            IsDescriptionVisibleInMenuItems = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;


        private void NotifyPropertyChanged(String info)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(info));
        }

        #region IDisposable Members

        /// <summary>
        /// The handler is removed only on an explicit Dispose. On the finalizer path, videoItem may
        /// already have been finalized.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed) return;

            if (disposing)
            {
                videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -=
                    MetadataProducer_VideoMetadataChanged;
            }

            disposed = true;
        }

        private bool disposed = false;

        ~VideoBookmarkController()
        {
            Dispose(false);
        }

        #endregion

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
