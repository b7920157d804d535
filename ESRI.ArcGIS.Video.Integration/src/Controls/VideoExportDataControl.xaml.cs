/*
 * Code-behind for a WPF user control that copies the PowerPoint directory-and-file-name text box
 * into its binding source when the box loses focus or when Return or Tab is pressed, so the bound
 * value is current at those moments.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Common.Validation;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoExportDataControl.xaml
    /// </summary>
    public partial class VideoExportDataControl : UserControl
    {
        public VideoExportDataControl()
        {
            InitializeComponent();
        }

        private void DefaultPowerPointDirectoryAndFileNameTextBox_LostFocus(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Data.BindingExpression expr = this.PowerPointDirectoryAndFileNameTextBox.GetBindingExpression(TextBox.TextProperty);
            expr.UpdateSource();
        }

        private void DefaultPowerPointDirectoryAndFileNameTextBox_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Tab also moves focus away, so the LostFocus handler then updates the source a second
            // time.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                System.Windows.Data.BindingExpression expr = this.PowerPointDirectoryAndFileNameTextBox.GetBindingExpression(TextBox.TextProperty);
                expr.UpdateSource();
            }
        }
    }
}
