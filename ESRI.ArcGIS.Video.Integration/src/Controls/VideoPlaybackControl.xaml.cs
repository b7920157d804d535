/*
 * WPF user control that defines a routed command for adding a bookmark and handles it by calling
 * AddBookmark on the bookmark controller of the VideoItemVM set as its DataContext. The handler
 * reads the DataContext only when the command runs, so it uses whichever view model is current
 * then.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using System.Windows.Threading;
using ESRI.ArcGIS.Video.Base;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoPlaybackControl.xaml
    /// </summary>
    public partial class VideoPlaybackControl : UserControl
    {
        public static RoutedCommand AddBookmarkShortcutCommand = new RoutedCommand("AddBookmarkShortcutCommand", typeof(VideoPlaybackControl));

        public VideoPlaybackControl()
        {
            this.InitializeComponent();
        }

        private void AddBookmarkShortcutCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always enabled: the command never depends on playback state.
            e.CanExecute = true;
        }

        private void AddBookmarkShortcutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var videoItemVM = this.DataContext as VideoItemVM;
            videoItemVM.VideoItem.VideoBookmarkController.AddBookmark();
            // Keyboard focus returns to this control after the bookmark is added.
            this.Focus();
        }
    }
}
