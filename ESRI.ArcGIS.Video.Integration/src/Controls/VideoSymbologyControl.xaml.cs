/*
 * Code-behind for a panel that edits how a video item's graphics are drawn. Check boxes enable or
 * disable the platform, target and footprint symbol buttons, a colour picker and a check box
 * change the primary colour settings, and the outline button opens the ArcObjects symbol selector.
 * Each handler reaches the settings through the same chain: DataContext as VideoItemVM, then
 * VideoItem, VideoGraphicsController and VideoGraphicsInfo. After a colour setting changes, the
 * handler asks the controller to redraw through UpdateSymbolColors. Each handler logs its own
 * exceptions and does not rethrow them.
 */
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using System;
using System.Windows;
using System.Windows.Controls;


namespace ESRI.ArcGIS.Video.Integration.Controls
{
    /// <summary>
    /// Interaction logic for VideoSymbologyControl.xaml
    /// </summary>
    public partial class VideoSymbologyControl : UserControl
    {
        /// <summary>
        /// Shared by all instances; every handler writes the exceptions it catches here instead of
        /// letting them reach WPF.
        /// </summary>
        static ILog log = ApplicationLog.GetLog(typeof(VideoSymbologyControl));
        public VideoSymbologyControl()
        {
            InitializeComponent();
            // Fills the line-style list with every value of the ArcObjects simple line style enum,
            // ordered by underlying value.
            fieldOfViewLineStyle.ItemsSource = Enum.GetValues(typeof(ESRI.ArcGIS.Display.esriSimpleLineStyle));
        }

        /// <summary>
        /// Enabling the button and hiding its overlay rectangle go together. Hidden rather than
        /// Collapsed keeps the rectangle's layout space, so the panel does not shift when the box
        /// is toggled.
        /// </summary>
        private void showPlatformCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                platformSymbolButton.IsEnabled = true;
                platformSymbolButtonRectangle.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }

        }

        /// <summary>
        /// Reverses the Checked handler: it disables the button and shows the rectangle over it
        /// again.
        /// </summary>
        private void showPlatformCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                platformSymbolButton.IsEnabled = false;
                platformSymbolButtonRectangle.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Same pattern as the platform handlers, applied to the centerSymbolButton pair.
        /// </summary>
        private void showTargetCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                centerSymbolButton.IsEnabled = true;
                centerSymbolButtonRectangle.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void showTargetCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                centerSymbolButton.IsEnabled = false;
                centerSymbolButtonRectangle.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// The footprint box controls the outline symbol button, whose click handler edits
        /// FrameOutlineSymbol.
        /// </summary>
        private void showFootprintCheck_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                outlineSymbolButton.IsEnabled = true;
                outlineSymbolButtonRectangle.Visibility = Visibility.Hidden;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void showFootprintCheck_Unchecked(object sender, RoutedEventArgs e)
        {
            try
            {
                outlineSymbolButton.IsEnabled = false;
                outlineSymbolButtonRectangle.Visibility = Visibility.Visible;
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Makes the new colour the primary colour and redraws the symbols in it through the
        /// controller. Changes raised before the control is loaded are ignored. Each missing link from DataContext to controller ends the
        /// handler quietly instead of throwing.
        /// </summary>
        private void colorPicker_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<System.Nullable<System.Windows.Media.Color>> e)
        {
            try
            {
                if (this != null && this.IsLoaded )
                {
                    if (DataContext == null) 
                        return;

                    var vm = (VideoItemVM)DataContext;
                    if (vm.VideoItem == null) 
                        return;

                    IVideoItem item = vm.VideoItem;
                    if (item.VideoGraphicsController == null) 
                        return;

                    // With no colour value, the stored primary colour is kept, but the symbols are
                    // still redrawn.
                    if (e.NewValue.HasValue)
                        item.VideoGraphicsController.VideoGraphicsInfo.PrimaryColor = e.NewValue.Value;
                    item.VideoGraphicsController.UpdateSymbolColors();
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Sets the flag before calling UpdateSymbolColors so the redraw already sees it. Unlike
        /// the colour picker handler, it makes no null checks, so a missing DataContext or
        /// controller throws and is only logged.
        /// </summary>
        private void alwaysUsePrimaryColorCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.VideoGraphicsInfo.AlwaysUsePrimaryColor = true;
                ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.UpdateSymbolColors();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void outlineSymbolButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Starts the selector from the current frame outline symbol. A null result means
                // the dialog did not report success, and nothing changes.
                var symbol = SelectSymbol(((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.VideoGraphicsInfo.FrameOutlineSymbol);
                if (symbol != null)
                {
                    // With AlwaysUsePrimaryColor on, a chosen fill symbol has its outline replaced
                    // by a new simple line in the primary colour. Any other kind of symbol is
                    // stored unchanged.
                    if (((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.VideoGraphicsInfo.AlwaysUsePrimaryColor)
                    {
                        if (symbol is ESRI.ArcGIS.Display.IFillSymbol)
                        {
                            var fillsymbol = (symbol as ESRI.ArcGIS.Display.IFillSymbol);

                            // Maintain the current width.

                            System.Windows.Media.Color color = ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.VideoGraphicsInfo.PrimaryColor;

                            var lineSym = new ESRI.ArcGIS.Display.SimpleLineSymbolClass();
                            lineSym.Width = fillsymbol.Outline.Width;
                            // Only the red, green and blue channels of the WPF colour are copied;
                            // alpha is not carried over.
                            lineSym.Color = new ESRI.ArcGIS.Display.RgbColorClass()
                            {
                                Red = color.R,
                                Green = color.G,
                                Blue = color.B,
                            };

                            fillsymbol.Outline = lineSym;

                            ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.VideoGraphicsInfo.FrameOutlineSymbol = fillsymbol as ESRI.ArcGIS.Display.ISymbol;
                        }
                        else
                        {
                            ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.VideoGraphicsInfo.FrameOutlineSymbol = symbol;
                        }
                    }
                    else
                    {
                        // With the flag off, only fill symbols are accepted. Choosing any other
                        // kind leaves FrameOutlineSymbol as it was and shows no message.
                        if (symbol is ESRI.ArcGIS.Display.IFillSymbol)
                        {
                            ((VideoItemVM)DataContext).VideoItem.VideoGraphicsController.VideoGraphicsInfo.FrameOutlineSymbol = symbol;
                        }
                    }

                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        /// <summary>
        /// Opens the ArcObjects symbol selector seeded with the given symbol. It returns the symbol
        /// at index 0 when the dialog reports success and null otherwise.
        /// </summary>
        ESRI.ArcGIS.Display.ISymbol SelectSymbol(ESRI.ArcGIS.Display.ISymbol symbol)
        {
            ESRI.ArcGIS.DisplayUI.ISymbolSelector symbolSelector = new ArcGIS.DisplayUI.SymbolSelectorClass();
            symbolSelector.AddSymbol(symbol);
            // The selector takes the Win32 handle of the WPF window that contains this control as
            // its parent.
            var parent = Common.Functions.GeneralFunctions.FindParentWindow(this);
            var windowHandle = new System.Windows.Interop.WindowInteropHelper(parent).Handle;
            bool result = symbolSelector.SelectSymbol(windowHandle.ToInt32());
            if (result)
            {
                return symbolSelector.GetSymbolAt(0);
            }
            return null;
        }
    }
}
