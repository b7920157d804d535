/*
 * Holds a three-slider timeline: a primary slider shown when no clip range is set, and lower and
 * upper sliders that mark a clip range, with a border drawn between them. Mouse-down handlers mark
 * which slider the user is holding; the value-changed handlers of the active range slider push the
 * other along, so the two never cross. Whenever the lower or upper value moves more than 100 units
 * in from its end, the control switches to clipping, applies the enabled range styles, hides the
 * primary slider and shows the range border. Right-clicking either range slider asks the data
 * context's view model to slice the video with the current range.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ESRI.ArcGIS.Video.Integration.Controls
{
    public partial class RangeSliderControl : UserControl
    {
        private static log4net.ILog log = ESRI.ArcGIS.Video.Common.Logging.ApplicationLog.GetLog(typeof(RangeSliderControl));

        /// <summary>
        /// Which pair of range-slider styles is applied; SetSliderStyles looks up a resource pair
        /// for each value.
        /// </summary>
        enum SliderStyle
        {
            Enabled,
            Disabled
        }

        /// <summary>
        /// The style last applied by SetSliderStyles, so ManageSliderStyles can skip resource
        /// lookups when nothing has changed.
        /// </summary>
        SliderStyle sliderStyle;

        double minimum = 0;

        /// <summary>
        /// Gets or sets the minimum.
        /// </summary>
        /// <value>
        /// The minimum.
        /// </value>
        public double Minimum
        {
            get { return minimum; }

            set 
            { 
                minimum = value;

                this.NotifyPropertyChanged("Minimum");
            }
        }

        double maximum = 0;

        /// <summary>
        /// Gets or sets the maximum.
        /// </summary>
        /// <value>
        /// The maximum.
        /// </value>
        public double Maximum
        {
            get { return maximum; }

            set
            {
                this.maximum = value;

                this.NotifyPropertyChanged("Maximum");
            }
        }

        bool isClipping = false;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is clipping.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is clipping; otherwise, <c>false</c>.
        /// </value>
        public bool IsClipping
        {
            get 
            {
                return this.isClipping; 
            }

            set 
            {
                this.isClipping = value;

                this.NotifyPropertyChanged("IsClipping");
            }
        }

        /// <summary>
        /// The three active flags are set only by the Set*SliderAsActive methods, which leave
        /// exactly one of them true; the value-changed handlers read them so only the slider the
        /// user pressed pushes the other one.
        /// </summary>
        bool isPrimarySliderActive;

        public bool IsPrimarySliderActive
        {
            get { return this.isPrimarySliderActive; }
        }

        bool isUpperSliderActive;

        public bool IsUpperSliderActive
        {
            get { return this.isUpperSliderActive; }
        }

        bool isLowerSliderActive;

        public bool IsLowerSliderActive
        {
            get { return this.isLowerSliderActive; }
        }

        double primarySliderValue;

        /// <summary>
        /// Gets or sets the primary slider value.
        /// </summary>
        /// <value>
        /// The primary slider value.
        /// </value>
        public double PrimarySliderValue
        {
            get { return this.primarySliderValue; }

            set
            {
                this.primarySliderValue = value;

                this.NotifyPropertyChanged("PrimarySliderValue");
            }
        }

        double upperSliderValue;

        /// <summary>
        /// Gets or sets the upper slider value.
        /// </summary>
        /// <value>
        /// The upper slider value.
        /// </value>
        public double UpperSliderValue
        {
            get { return this.upperSliderValue; }

            set
            {
                this.upperSliderValue = value;

                this.NotifyPropertyChanged("UpperSliderValue");
            }
        }

        double lowerSliderValue;

        /// <summary>
        /// Gets or sets the lower slider value.
        /// </summary>
        /// <value>
        /// The lower slider value.
        /// </value>
        public double LowerSliderValue
        {
            get { return this.lowerSliderValue; }

            set
            {
                this.lowerSliderValue = value;

                this.NotifyPropertyChanged("LowerSliderValue");
            }
        }

        /// <summary>
        /// The change handler is attached before the first style call, so later setter calls on the
        /// range values already drive clipping; the range sliders start with the disabled styles
        /// and the primary slider is the active one.
        /// </summary>
        public RangeSliderControl()
        {
            InitializeComponent();

            this.PropertyChanged += new PropertyChangedEventHandler(RangeSliderControl_PropertyChanged);

            this.SetSliderStyles(SliderStyle.Disabled);

            this.SetPrimarySliderAsActive();
        }

        /// <summary>
        /// Reapplies styles only when IsClipping no longer matches the cached sliderStyle, so
        /// repeated mouse-ups cost no resource lookups.
        /// </summary>
        private void ManageSliderStyles()
        {
            if (this.IsClipping)
            {
                if (this.sliderStyle != SliderStyle.Enabled)
                {
                    this.SetSliderStyles(SliderStyle.Enabled);
                }
            }
            else
            {
                if (this.sliderStyle != SliderStyle.Disabled)
                {
                    this.SetSliderStyles(SliderStyle.Disabled);
                }
            }
        }

        /// <summary>
        /// Toggles clipping. When clipping, it moves the range sliders to Minimum + 100 and Maximum
        /// - 100, which are exactly the thresholds that the strict comparisons elsewhere treat as
        /// not clipping; when not clipping, it turns clipping on without moving the sliders.
        /// </summary>
        private void ResetClipping()
        {
            if (this.IsClipping)
            {
                this.LowerSlider.Value = this.Minimum + 100;

                this.UpperSlider.Value = this.Maximum - 100;

                this.IsClipping = false;

                this.ManageSliderStyles();

                this.SetProgressBorder();
            }
            else
            {
                this.IsClipping = true;

                this.ManageSliderStyles();

                this.SetProgressBorder();
            }
        }

        private void SetPrimarySliderAsActive()
        {
            this.isPrimarySliderActive = true;

            this.isUpperSliderActive = false;

            this.isLowerSliderActive = false;
        }

        private void SetUpperSliderAsActive()
        {
            this.isPrimarySliderActive = false;

            this.isUpperSliderActive = true;

            this.isLowerSliderActive = false;
        }

        private void SetLowerSliderAsActive()
        {
            this.isPrimarySliderActive = false;

            this.isUpperSliderActive = false;

            this.isLowerSliderActive = true;
        }

        /// <summary>
        /// FindResource throws if a key cannot be resolved; the as-casts and null checks only skip
        /// a resource that is not a Style. The primary slider's visibility follows IsClipping, not
        /// the style argument.
        /// </summary>
        private void SetSliderStyles(SliderStyle style)
        {
            Style upperSliderStyle = null;

            Style lowerSliderStyle = null;

            if (style == SliderStyle.Enabled)
            {
                upperSliderStyle = this.FindResource("UpperSliderEnabledStyle") as Style;

                lowerSliderStyle = this.FindResource("LowerSliderEnabledStyle") as Style;
            }
            else if (style == SliderStyle.Disabled)
            {
                upperSliderStyle = this.FindResource("UpperSliderDisabledStyle") as Style;

                lowerSliderStyle = this.FindResource("LowerSliderDisabledStyle") as Style;
            }

            if (upperSliderStyle != null)
            {
                this.UpperSlider.Style = upperSliderStyle;
            }

            if (lowerSliderStyle != null)
            {
                this.LowerSlider.Style = lowerSliderStyle;
            }

            if (this.IsClipping)
            {
                this.PrimarySlider.Visibility = Visibility.Hidden;
            }
            else
            {
                this.PrimarySlider.Visibility = Visibility.Visible;
            }

            this.sliderStyle = style;
        }

        /// <summary>
        /// Positions the range border by margins scaled to the lower slider's width. With width
        /// 200, Minimum 0, Maximum 1000, lower 250 and upper 750: left is 200 * 250 / 1000 = 50 and
        /// right is 200 - 200 * 750 / 1000 = 50.
        /// </summary>
        private void SetProgressBorder()
        {
            if (this.IsClipping)
            {
                this.progressBorder.Visibility = Visibility.Visible;
            }
            else
            {
                this.progressBorder.Visibility = Visibility.Hidden;
            }

            // Taking min and max keeps the margins valid even if the upper value sits below the
            // lower one.
            double startValue = Math.Min(this.LowerSliderValue, this.UpperSliderValue);

            double endValue = Math.Max(this.LowerSliderValue, this.UpperSliderValue);

            double leftMargin = this.LowerSlider.ActualWidth * (startValue - this.Minimum) / (this.Maximum - this.Minimum);

            double rightMagin = this.LowerSlider.ActualWidth - this.LowerSlider.ActualWidth * (endValue - this.Minimum) / (this.Maximum - this.Minimum);

            this.progressBorder.Margin = new Thickness(leftMargin, 0, rightMagin, 0);
        }

        /// <summary>
        /// A direct cast, so a data context of another type throws InvalidCastException, which the
        /// right-click handlers catch and log; a null data context does nothing.
        /// </summary>
        private void ShowExportVideoClipContextMenu()
        {
            ViewModel.VideoItemVM vm = (ViewModel.VideoItemVM)this.DataContext;

            if (vm != null)
            {
                vm.SliceVideoWithRangeSliders();
            }
        }

        /// <summary>
        /// Raised by this control's own setters, so it runs only when LowerSliderValue or
        /// UpperSliderValue is assigned. With Minimum 0 and Maximum 1000, lower 150 turns clipping
        /// on, while lower 100 with upper 900 turns it off.
        /// </summary>
        private void RangeSliderControl_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "LowerSliderValue" || e.PropertyName == "UpperSliderValue")
            {
                if (this.LowerSliderValue > this.Minimum + 100 || this.UpperSliderValue < this.Maximum - 100)
                {
                    this.IsClipping = true;

                    this.PrimarySlider.Visibility = Visibility.Hidden;
                }
                else
                {
                    this.IsClipping = false;

                    this.PrimarySlider.Visibility = Visibility.Visible;

                    // Leaving clipping hands control back to the primary slider.
                    this.SetPrimarySliderAsActive();

                    // Moves the primary slider's value on by one, so it raises its own value
                    // change.
                    this.PrimarySlider.Value = this.PrimarySlider.Value + 1;
                }

                this.SetProgressBorder();
            }
        }

        private void PrimarySlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SetPrimarySliderAsActive();
        }

        private void LowerSlider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ResetClipping();
        }

        private void LowerSlider_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.ShowExportVideoClipContextMenu();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void LowerSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SetLowerSliderAsActive();
        }

        /// <summary>
        /// Re-evaluates clipping on release with the same 100-unit rule as the property handler,
        /// then syncs styles and the border.
        /// </summary>
        private void LowerSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.LowerSliderValue > this.Minimum + 100 || this.UpperSliderValue < this.Maximum - 100)
            {
                this.IsClipping = true;
            }
            else
            {
                this.IsClipping = false;
            }

            this.ManageSliderStyles();

            this.SetProgressBorder();
        }

        /// <summary>
        /// When the lower slider is being dragged past the upper one, the upper value is raised to
        /// match. Its own handler sees IsUpperSliderActive false and does not push back.
        /// </summary>
        private void LowerSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.IsLowerSliderActive)
            {
                this.UpperSlider.Value = Math.Max(this.UpperSlider.Value, this.LowerSlider.Value);
            }
        }

        private void UpperSlider_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.ResetClipping();
        }

        private void UpperSlider_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                this.ShowExportVideoClipContextMenu();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message, ex);
            }
        }

        private void UpperSlider_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            this.SetUpperSliderAsActive();
        }

        private void UpperSlider_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (this.LowerSliderValue > this.Minimum + 100 || this.UpperSliderValue < this.Maximum - 100)
            {
                this.IsClipping = true;
            }
            else
            {
                this.IsClipping = false;
            }

            this.ManageSliderStyles();

            this.SetProgressBorder();
        }

        /// <summary>
        /// Mirror of the lower handler: while the upper slider is active, the lower value is
        /// lowered to at most the upper value.
        /// </summary>
        private void UpperSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (this.IsUpperSliderActive)
            {
                this.LowerSlider.Value = Math.Min(this.UpperSlider.Value, this.LowerSlider.Value);
            }
        }

        /// <summary>
        /// Raised by every public setter with its property name; RangeSliderControl_PropertyChanged
        /// listens to it.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
