/*
 * Displays incoming video metadata packets as a two-column grid of name and value labels, and can
 * append packets as rows to a CSV file. The window attaches to the metadata producer's change
 * event only while it is visible. Each event goes to UpdateMetadataGridUI, which schedules a CSV
 * write on a pool task when recording is on. Unless the display is paused, it then adds or
 * refreshes grid rows keyed by attribute name. The record button checks the target path and
 * empties the column list so that the next write starts with a header line. That column list and
 * the file appends are shared between the UI thread and pool tasks, and one lock guards both.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Controls.Primitives;
using System.Threading.Tasks;
using System.Threading;
using System.Text;

using ESRI.ArcGIS.Video.Base.Events;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Integration.Controls;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Functions;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.Integration.View
{
    /// <summary>
    /// VideoMetadataWindow2.xaml 的交互逻辑
    /// </summary>
    public partial class VideoMetadataWindow2 : VideoWindowBase
    {
        #region Private Variables

        private static log4net.ILog log = ApplicationLog.GetLog(typeof(VideoMetadataWindow2));

        /// <summary>
        /// True while the grid is not paused; only the pause and play buttons change it. Recording
        /// does not depend on it.
        /// </summary>
        private bool _updateMetadataGrid = true;
        /// <summary>
        /// Format for the UNIX time stamp row: abbreviated month followed by a dot, two-digit day,
        /// year, then 24-hour time with milliseconds.
        /// </summary>
        private const string _unixTimeStampMISBFormatting = "MMM. dd, yyyy. H:mm:ss.fff";
        /// <summary>
        /// True while packets are being written to the CSV file; only recordMetadataButton_Click
        /// changes it.
        /// </summary>
        private bool _recordMetadata;
        private bool _isUpdatingMetadataGridUI;
        /// <summary>
        /// CSV column order. It is taken from the first packet written after recording starts and
        /// is filled and read inside _csvWriteLock on pool threads.
        /// </summary>
        private List<string> fieldNames = new List<string>();
        /// <summary>
        /// Serialises CSV appends from pool tasks with the reset of fieldNames on the UI thread.
        /// </summary>
        private readonly object _csvWriteLock = new object();
        private List<IDictionary> _recordedMetadataDictionary = new List<IDictionary>();
        /// <summary>
        /// Supplies the metadata producer and the recording path. The path lives on
        /// VideoRecordingInfo and is read again on every write.
        /// </summary>
        private IVideoItem _videoItem;

        #endregion

        #region Public methods

        /// <summary>
        /// Initializes a new instance of the <see cref="VideoMetadataWindow2"/> class.
        /// </summary>
        /// <param name="item">The video item.</param>
        public VideoMetadataWindow2(IVideoItem item)
        {
            this.InitializeComponent();

            // Only stored here; the event subscription is made when the window becomes visible.
            _videoItem = item;
        }
        #endregion

        #region Private Methods

        #region System Control Events Handling

        private void clearMetadataButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Removes every row; the next packet rebuilds them because no value label is left
                // for the lookup to match.
                ClearMetadataUI();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void DirectoryBrowseButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The dialog is seeded with the current recording path, split into file name and
                // folder.
                string filename = System.IO.Path.GetFileName(this._videoItem.VideoRecordingController.VideoRecordingInfo.MetadataRecordingFilePath);
                string folder = System.IO.Path.GetDirectoryName(this._videoItem.VideoRecordingController.VideoRecordingInfo.MetadataRecordingFilePath);

                string _metadataRecordingSavePath = GeneralFunctions.SaveFileDialog(filename, ".csv", "CSV documents (.csv)|*.csv", folder);
                // An empty result leaves the stored path unchanged.
                if (!string.IsNullOrEmpty(_metadataRecordingSavePath) || !string.IsNullOrWhiteSpace(_metadataRecordingSavePath))
                {
                    this._videoItem.VideoRecordingController.VideoRecordingInfo.MetadataRecordingFilePath = _metadataRecordingSavePath;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Runs on whatever thread raises VideoMetadataChanged and touches UI elements directly.
        /// Packets still pass through while the display is paused and recording is on, so
        /// recording continues.
        /// </summary>
        private void MetadataProducer_VideoMetadataChanged(object sender, VideoMetadataEventArgs e)
        {
            try
            {
                // A packet is dropped here only when the display is paused and recording is off.
                // Because the handler is attached only while the window is visible, recording also
                // receives no packets while the window is hidden.
                if (this._updateMetadataGrid || this._recordMetadata)
                {
                    if (this.IsVisible)
                    {
                        UpdateMetadataGridUI(e.MetadataInfo2);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void MetadataRecordingFilePathTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            var binding = MetadataRecordingFilePathTextBox.GetBindingExpression(TextBox.TextProperty);
            // Pushes the typed text into the Text binding's source when focus leaves the box.
            binding.UpdateSource();
        }

        private void MetadataRecordingFilePathTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Commits the text on Return or Tab as well, without waiting for focus to leave.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                var binding = MetadataRecordingFilePathTextBox.GetBindingExpression(TextBox.TextProperty);
                binding.UpdateSource();
            }
        }

        private void MetadataRecordingFilePathTextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // PreviewKeyDown is raised before the TextBox processes the key, so Tab commits the
            // text before focus moves on. A second UpdateSource from KeyDown writes the same text
            // again.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                var binding = MetadataRecordingFilePathTextBox.GetBindingExpression(TextBox.TextProperty);
                binding.UpdateSource();
            }
        }

        private void pauseMetadataButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Stops grid updates only. A recording in progress keeps writing, because the
                // event handler still forwards packets while _recordMetadata is true.
                _updateMetadataGrid = false;
                pauseMetadataButton.Visibility = Visibility.Collapsed;
                playMetadataButton.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void playMetadataButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Resumes grid updates from the next packet; values that arrived while paused are
                // not replayed.
                _updateMetadataGrid = true;
                pauseMetadataButton.Visibility = Visibility.Visible;
                playMetadataButton.Visibility = Visibility.Collapsed;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void recordMetadataButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The path is checked only when recording is about to start. If it is missing,
                // already exists, has no existing folder or has an invalid name, recording stays
                // off.
                if (!this._recordMetadata)
                {
                    bool pathIsValid = false;
                    string filePath = this._videoItem.VideoRecordingController.VideoRecordingInfo.MetadataRecordingFilePath;
                    if (!string.IsNullOrEmpty(filePath) || !string.IsNullOrWhiteSpace(filePath))
                    {
                        // An existing file is refused, so each recording starts a new file, and
                        // the header written with its first row is the only one in it.
                        if (!System.IO.File.Exists(filePath))
                        {
                            if (System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(filePath)))
                            {
                                if (GeneralFunctions.IsValidFileName(System.IO.Path.GetFileName(filePath)))
                                {
                                    string extension = System.IO.Path.GetExtension(filePath);
                                    // The comparison is exact, so a name like data.txt becomes
                                    // data.txt.csv. The new path is stored back so that later
                                    // writes use it.
                                    if (extension != ".csv")
                                    {
                                        filePath += ".csv";
                                        this._videoItem.VideoRecordingController.VideoRecordingInfo.MetadataRecordingFilePath = filePath;
                                    }

                                    lock (_csvWriteLock)
                                    {
                                        // Emptying the column list makes the first write of this
                                        // recording build a new header from that packet's
                                        // attributes.
                                        fieldNames.Clear();
                                    }
                                    pathIsValid = true;
                                }
                            }
                        }
                    }

                    if (!pathIsValid)
                    {
                        return;
                    }
                }

                // Stopping needs no checks and only keeps new writes from being scheduled.
                if (this._recordMetadata)
                {
                    this._recordMetadata = false;
                }
                else
                {
                    this._recordMetadata = true;
                }

                // Refreshes the button tooltip and the indicator ellipses to match the new state.
                RecordMetadataUI();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void VideoWindowBase_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            try
            {
                if (this.IsVisible)
                {
                    // Attaching on show and detaching on hide keeps a hidden window from doing
                    // grid work for each packet.
                    this._videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged += MetadataProducer_VideoMetadataChanged;
                }
                else
                {
                    this._videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void VideoWindowBase_Unloaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The null checks keep unload from throwing when the item or its controllers are
                // not set; detaching here covers a window unloaded while still visible.
                if (this._videoItem != null && this._videoItem.VideoMasterController != null && this._videoItem.VideoMasterController.MetadataProducer != null)
                {
                    this._videoItem.VideoMasterController.MetadataProducer.VideoMetadataChanged -= MetadataProducer_VideoMetadataChanged;
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        #endregion
        
        private void ClearMetadataUI()
        {
            //*** clear metadata rows
            if (metadataGrid.Children.Count > 0)
            {
                metadataGrid.Children.Clear();
            }
            if (metadataGrid.RowDefinitions.Count > 0)
            {
                metadataGrid.RowDefinitions.Clear();
            }

            // Re-applies the recording indicator. The recording flag itself is not changed, so
            // clearing the grid does not stop recording.
            RecordMetadataUI();
        }

        private void WriteMetadataToCSVFile(MetadataInfo2 metadataInfo, string path)
        {
            if (metadataInfo == null)
            {
                return;
            }

            // Opens in append mode with UTF-8, so rows accumulate in the same file. Opening and
            // closing per packet means no handle is held between packets.
            using (System.IO.StreamWriter f = new System.IO.StreamWriter(path, true, Encoding.UTF8, 4096))
            {
                if (f != null)
                {
                    // The header is written only for the first packet after fieldNames is emptied.
                    // Its columns are that packet's distinct EsriFieldName values, sorted with the
                    // default string comparison.
                    if (fieldNames.Count == 0)
                    {
                        StringBuilder header = new StringBuilder();
                        string fieldName;
                        foreach (KeyValuePair<MetaDataUID, MetadataAttribute> kvp in metadataInfo.MetadataAttributes)
                        {
                            fieldName = kvp.Value.EsriFieldName;
                            if (!fieldNames.Contains(fieldName))
                            {
                                fieldNames.Add(fieldName);
                            }
                        }
                        fieldNames.Sort();

                        // Field names are joined with bare commas; values that contain a comma are
                        // quoted.
                        string fieldNamesString = string.Join(",", fieldNames.ToArray());
                        header.Append(fieldNamesString);
                        f.WriteLine(header.ToString());           
                    }

                    //Write feature attribute values
                    string rowText = string.Empty;
                    
                    KeyValuePair<MetaDataUID, MetadataAttribute> indexer = default(KeyValuePair<MetaDataUID, MetadataAttribute>);

                    // Produces one cell per header column, in header order. Attributes whose field
                    // name is not in the header are not written, and a column missing from this
                    // packet gets a single space. With columns A, B, C and a packet holding A=1
                    // and C=x,y, the row becomes 1, ,"x,y".
                    foreach (string fieldName in fieldNames)
                    {
                        // When no attribute carries this field name, FirstOrDefault returns a
                        // default pair whose Value is null, which is the test below. If several
                        // attributes share the name, the first wins.
                        indexer = metadataInfo.MetadataAttributes.FirstOrDefault(x => x.Value.EsriFieldName == fieldName);
                        if (indexer.Value == null)
                        {
                            rowText += " ,";
                        }
                        else
                        {
                            rowText += ToCsvField(indexer.Value.ReturnValue) + ",";
                        }
                    }

                    // Removes the trailing comma left by the last column. Only that one comma is
                    // removed, so empty trailing columns are kept.
                    if (rowText.Length > 0)
                    {
                        rowText = rowText.Remove(rowText.Length - 1);
                    }
                    if (f != null)
                    {
                        if (!string.IsNullOrEmpty(rowText) && rowText.Length > 0)
                        {
                            f.WriteLine(rowText);
                        }

                        f.Close();
                        f.Dispose();
                    }
                }
            }
        }

        private static string ToCsvField(object value)
        {
            // Byte arrays go through MetadataAttribute.ConvertByteArray first, and a null value
            // becomes an empty string.
            string text = (value is byte[] ? Convert.ToString(MetadataAttribute.ConvertByteArray(value as byte[])) : Convert.ToString(value)) ?? string.Empty;
            // Text holding a comma, quote or line break is wrapped in quotes and its inner quotes
            // are doubled, so a,"b" becomes "a,""b""".
            if (text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) >= 0)
            {
                text = "\"" + text.Replace("\"", "\"\"") + "\"";
            }
            return text;
        }

        private void RecordMetadataUI()
        {
            if (this._recordMetadata)
            {
                recordMetadataButton.ToolTip = "Stop recording";
                metadataRecordingEllipse.Visibility = Visibility.Visible;
                metadataNotRecordingEllipse.Visibility = Visibility.Collapsed;
                recordingEllipse.Fill = new SolidColorBrush(System.Windows.Media.Colors.OrangeRed);
            }
            else
            {
                recordMetadataButton.ToolTip = "Start recording to the .csv file";
                metadataRecordingEllipse.Visibility = Visibility.Collapsed;
                metadataNotRecordingEllipse.Visibility = Visibility.Visible;
                // Opacity is set only in this branch, so after the first stop it stays 0.85 in
                // both states.
                recordingEllipse.Opacity = 0.85;
                recordingEllipse.Fill = new SolidColorBrush(Colors.GhostWhite);
            }
        }

        private void SetCurrentWindowHeight(double percentOfCurrentMonitorSize)
        {
            // Uses the primary monitor's height, whichever monitor shows the window; 0.5 with a
            // 1080-pixel-high monitor gives 540.
            this.Height = percentOfCurrentMonitorSize * System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;
        }

        private void SetMaximumWindowHeight(double percentOfCurrentMonitorSize)
        {
            // Same calculation as SetCurrentWindowHeight, but it caps the height instead of
            // setting it.
            this.MaxHeight = percentOfCurrentMonitorSize * System.Windows.Forms.SystemInformation.PrimaryMonitorSize.Height;
        }

        private void UpdateMetadataGridUI(MetadataInfo2 metadataInfo2)
        {
            try
            {
                // Packets with no attributes neither update the grid nor get scheduled for
                // writing.
                if (!this.IsVisible || metadataInfo2.MetadataAttributes.Count == 0)
                {
                    return;
                }

                // The CSV write runs on a thread-pool task so file I/O stays off the UI thread.
                // Each packet gets its own task; writes are serialised by _csvWriteLock, but the
                // order of rows is not guaranteed to follow the order of packets.
                if (this._recordMetadata)
                {
                    Task.Factory.StartNew(() =>
                    {
                        lock (_csvWriteLock)
                        {
                            try
                            {
                                // The path is read when the task runs, not when the packet
                                // arrives.
                                WriteMetadataToCSVFile(metadataInfo2, this._videoItem.VideoRecordingController.VideoRecordingInfo.MetadataRecordingFilePath);
                            }
                            catch (Exception ex)
                            {
                                log.Error(ex.Message, ex);
                            }
                        }
                    }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
                }

                // No line in the shown code sets this flag to true, and the finally block clears
                // it. The return is also taken while the display is paused. Recording has already
                // been scheduled above, so a packet skipped here is still written to the CSV file.
                if (this._isUpdatingMetadataGridUI || !this._updateMetadataGrid)
                {
                    return;
                }

                int rowNumber = 0;

                // Iterates in LDSName order, but rows are only ever appended. An attribute first
                // seen in a later packet therefore lands below the existing rows, not in its
                // sorted place.
                foreach (var kvp in metadataInfo2.MetadataAttributes.OrderBy(x => x.Value.LDSName))
                {
                    // Collects the values of all attributes that share this LDSName; only the
                    // first is shown.
                    IEnumerable<object> item = metadataInfo2.MetadataAttributes.Where(v => v.Value.LDSName == kvp.Value.LDSName).Select(v => v.Value.ReturnValue);
                    // Rows are found through the value label's CustomName, which is the LDSName
                    // with spaces removed. Name labels leave CustomName unset and never match.
                    IEnumerable<CustomMetadataLabel> y = metadataGrid.Children.OfType<CustomMetadataLabel>().Where(x => x.CustomName == kvp.Value.LDSName.Replace(" ", string.Empty));

                    // No match builds a new row and exactly one match refreshes it. With more than
                    // one match neither branch runs, and the labels keep their old values.
                    if (y.Count() == 0)
                    {
                        System.Windows.Controls.RowDefinition rowDefinition = new RowDefinition();
                        rowDefinition.Height = new GridLength(28);
                        metadataGrid.RowDefinitions.Add(rowDefinition);
                        // Gives the index of the row just added: with two rows present, the Add
                        // brings the count to three and the new row gets index 2.
                        rowNumber = metadataGrid.RowDefinitions.Count() == 0 ? 0 : metadataGrid.RowDefinitions.Count() - 1;

                        string _metadataName = string.Empty;
                        // This one long name is shortened for the left column. CustomName below
                        // still uses the full name, so later lookups keep matching.
                        if (kvp.Value.LDSName == "Classifying Country and Releasing Instructions Country Coding Method")
                        {
                            _metadataName = "Releasing Instructions";
                        }
                        else
                        {
                            _metadataName = kvp.Value.LDSName;
                        }

                        CustomMetadataLabel Label = new CustomMetadataLabel()
                        {
                            Content = _metadataName,
                            Margin = new Thickness(0),
                            BorderThickness = new Thickness(1),
                            BorderBrush = System.Windows.Media.Brushes.Black,
                            Background = new System.Windows.Media.BrushConverter().ConvertFrom("#F1F1F1") as System.Windows.Media.SolidColorBrush
                        };
                        Grid.SetRow(Label, rowNumber);
                        Grid.SetColumn(Label, 0);
                        metadataGrid.Children.Add(Label);

                        CustomMetadataLabel metadataLabel = new CustomMetadataLabel();
                        metadataLabel.CustomName = kvp.Value.LDSName.Replace(" ", string.Empty);
                        metadataLabel.Margin = new Thickness(0);
                        metadataLabel.BorderThickness = new Thickness(1);
                        metadataLabel.BorderBrush = System.Windows.Media.Brushes.Red;
                        // A new row shows the first value as text. The UNIX time stamp is not
                        // reformatted until its row already exists, so its first display uses
                        // ToString.
                        if (item.FirstOrDefault() != null)
                        {
                            if (item.FirstOrDefault() is byte[])
                            {
                                metadataLabel.Content = MetadataAttribute.ConvertByteArray(item.FirstOrDefault() as byte[]);
                            }
                            else if (item.FirstOrDefault() != null)
                            {
                                metadataLabel.Content = item.FirstOrDefault().ToString();
                            }
                        }

                        Grid.SetRow(metadataLabel, rowNumber);
                        Grid.SetColumn(metadataLabel, 1);
                        metadataGrid.Children.Add(metadataLabel);
                    }
                    else if (y.Count() == 1)
                    {
                        CustomMetadataLabel metadataLabel = y.First();

                        if (item.First() != null)
                        {
                            // Only the UNIX time stamp row gets the readable date format.
                            if (kvp.Key == MetaDataUID.UID_UNIX_TIME_STAMP)
                            {
                                var value = item.First();

                                if (value != null)
                                {
                                    // Convert.ToDateTime throws for values it cannot convert, such
                                    // as numeric types, and the catch then shows the plain
                                    // ToString text.
                                    try
                                    {
                                        //*** convert the date & time to user friendly format
                                        metadataLabel.Content = Convert.ToDateTime(value).ToString(_unixTimeStampMISBFormatting);
                                    }
                                    catch
                                    {
                                        metadataLabel.Content = item.First().ToString();
                                    }
                                }
                            }
                            else
                            {
                                if (item.First() is byte[])
                                {
                                    metadataLabel.Content = MetadataAttribute.ConvertByteArray(item.First() as byte[]);
                                }
                                else if (item.First() != null)
                                {
                                    metadataLabel.Content = item.First().ToString();
                                }
                            }
                        }
                        else
                        {
                            // A null first value blanks the cell instead of keeping the previous
                            // packet's value.
                            metadataLabel.Content = "";
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
            finally
            {
                metadataInfo2 = null;
                // Runs on every path out of the method, including the early returns above.
                this._isUpdatingMetadataGridUI = false;
            }
        }

        #endregion

        #region Nested Types

        /// <summary>
        /// Label that carries the row key in CustomName and opens a metadata context menu on
        /// right-click.
        /// </summary>
        private class CustomMetadataLabel : Label
        {
            private static log4net.ILog log = ApplicationLog.GetLog(typeof(CustomMetadataLabel));

            private MetadataContextMenuCommand rowContenxtMenu;

            public string CustomName { get; set; }

            public CustomMetadataLabel()
            {
                this.PreviewMouseLeftButtonDown += CustomTextBox_PreviewMouseLeftButtonDown;
                this.PreviewMouseRightButtonDown += CustomMetadataLabel_PreviewMouseRightButtonDown;
            }

            private void CustomMetadataLabel_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
            {
                try
                {
                    Label label = sender as Label;
                    if (label != null)
                    {
                        // A new command object is built for each right-click and executed with
                        // this label as its parameter. Marking the event handled stops the press
                        // from being routed further.
                        rowContenxtMenu = new MetadataContextMenuCommand();
                        ((ICommand)rowContenxtMenu).Execute(this);
                        e.Handled = true;
                    }
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message, ex);
                }
            }

            private void CustomTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
            {
            }
        }

        private enum SampleRateDirection
        {
            Increase = 0,
            Decrease = 1
        }

        #endregion
    }
}
