using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using System.Windows.Interop;
using ESRI.ArcGIS.Catalog;
using ESRI.ArcGIS.Video.Common.ArcObjects;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;
using System.Windows.Input;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoCaptureMetadataControl.xaml
    /// </summary>
    public partial class VideoCaptureMetadataControl : UserControl
    {
        /// <summary>
        /// The logger is keyed to VideoRecordingControl, so entries from this control appear under
        /// that type's name.
        /// </summary>
        private static ILog log = ApplicationLog.GetLog(typeof(VideoRecordingControl));

        private IntPtr parentWindowHandle;

        #region Constructors
        public VideoCaptureMetadataControl()
        {
            InitializeComponent();
        }
        #endregion

        #region Private methods

        /// <summary>
        /// The DataContext must be a VideoItemVM; any other type throws an InvalidCastException,
        /// which is only logged. If the handle is not obtained it stays IntPtr.Zero and the
        /// selection dialogs open with no owner.
        /// </summary>
        private void VideoCaptureMetadataUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                VideoItemVM viewModel = (VideoItemVM)this.DataContext;
                Window window = viewModel.VideoPropertyWindow;
                //Get the native window handle.
                this.parentWindowHandle = new WindowInteropHelper(window).Handle;
            }
            catch (ArgumentNullException ane)
            {
                log.Error(ane.Message, ane);
                // This return only leaves the handler early, which it does anyway, so every
                // ArgumentNullException ends the same way.
                if (ane.ParamName == "Window")
                    return;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// The chosen name is copied into the text box and then pushed to the view model right
        /// away. The binding is Explicit, so setting Text alone would never reach the source.
        /// </summary>
        private void browsePlatformButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string featureClassName = this.ShowFeatureClassSelectionDialog("Record Platform");
                // A cancelled or empty selection leaves both the text box and the view model
                // unchanged.
                if (featureClassName != null && featureClassName != String.Empty)
                {
                    this.PlatformFCNameTextBox.Text = featureClassName;
                    //to write the data into the underlying object, the viewmodel,
                    //the sourceupdated event that tigers this behaviour is set to exlicit on the xaml (as the default is LostFocus)
                    //here I am manually forcing the update so that it is consistent
                    //with the textboxes where required updatenow which sets forces to sourceupdated
                    System.Windows.Data.BindingExpression expr = this.PlatformFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
                    // This throws if the text box has no Text binding; the catch below logs that
                    // and carries on.
                    expr.UpdateSource();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// Follows the same steps as the platform browse handler, for the frame center feature
        /// class.
        /// </summary>
        private void browseFrameCenterButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string featureClassName = this.ShowFeatureClassSelectionDialog("Record Frame Center");
                if (featureClassName != null && featureClassName != String.Empty)
                {
                    this.FrameCenterFCNameTextBox.Text = featureClassName;
                    //to write the data into the underlying object, the viewmodel,
                    //the sourceupdated event that tigers this behaviour is set to exlicit on the xaml (as the default is LostFocus)
                    //here I am manually forcing the update so that it is consistent
                    //with the textboxes where required updatenow which sets forces to sourceupdated
                    System.Windows.Data.BindingExpression expr = this.FrameCenterFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
                    expr.UpdateSource();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// Follows the same steps as the platform browse handler, for the frame outline feature
        /// class.
        /// </summary>
        private void browseFrameOutlineButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string featureClassName = this.ShowFeatureClassSelectionDialog("Record Frame Outline");
                if (featureClassName != null && featureClassName != String.Empty)
                {
                    this.FrameOutlineFCNameTextBox.Text = featureClassName;
                    //to write the data into the underlying object, the viewmodel,
                    //the sourceupdated event that tigers this behaviour is set to exlicit on the xaml (as the default is LostFocus)
                    //here I am manually forcing the update so that it is consistent
                    //with the textboxes where required updatenow which sets forces to sourceupdated
                    System.Windows.Data.BindingExpression expr = this.FrameOutlineFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
                    expr.UpdateSource();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        /// <summary>
        /// Because the binding is Explicit, this commit on focus loss is the only thing that saves
        /// typed text when the user leaves the box.
        /// </summary>
        private void PlatformFCNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Data.BindingExpression expr = this.PlatformFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();
        }
        private void FrameCenterFCNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Data.BindingExpression expr = this.FrameCenterFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();
        }
        private void FrameOutlineFCNameTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            System.Windows.Data.BindingExpression expr = this.FrameOutlineFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();
        }

        /// <summary>
        /// Return and Tab commit the text at once, before focus moves. A Tab commits again on
        /// LostFocus, which only writes the same value twice.
        /// </summary>
        private void PlatformFCNameTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                System.Windows.Data.BindingExpression expr = this.PlatformFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
                expr.UpdateSource();
            }
        }

        private void FrameCenterFCNameTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                System.Windows.Data.BindingExpression expr = this.FrameCenterFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
                expr.UpdateSource();
            }
        }

        private void FrameOutlineFCNameTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                System.Windows.Data.BindingExpression expr = this.FrameOutlineFCNameTextBox.GetBindingExpression(TextBox.TextProperty);
                expr.UpdateSource();
            }
        }

        private void LoadLayers_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                ((VideoItemVM)this.DataContext).VideoRecordingController.LoadRecordedFeatureClassesIntoArcMap();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Shows the feature class selection dialog
        /// </summary>
        /// <param name="title">Title of the dialog box</param>
        /// <returns>The name of the feature class</returns>
        private string ShowFeatureClassSelectionDialog(string title)
        {
            // Set up object filter
            List<IGxObjectFilter> objectFilters = new List<IGxObjectFilter>();
            objectFilters.Add(new GxFilterFeatureClassesClass());

            // Show dialog
            return GeneralArcObjectsFunctions.ShowGxDialogDoModalSave(title, objectFilters, parentWindowHandle);
        }
        #endregion
    }
}
