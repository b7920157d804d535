/*
 * Stores the user's render mode and bitmap scaling choices for the video player windows of the
 * master view model, and applies each choice when it changes. Each property setter raises
 * PropertyChanged. The controller subscribes to that event on itself, and its handler pushes the
 * render mode to the process and to every window's composition target, or pushes the scaling mode
 * to every video frame. The render tier is read from the upper 16 bits of RenderCapability.Tier,
 * and on tier 0 the render choice is replaced with software-only rendering. A relay command shows
 * a message box that reports the tier, the process and chosen render modes, and each window's
 * current mode.
 */
using ESRI.ArcGIS.Video.Base.Controller;
using ESRI.ArcGIS.Video.Base.Model;
using ESRI.ArcGIS.Video.Common.Commands;
using ESRI.ArcGIS.Video.Common.Enums;
using ESRI.ArcGIS.Video.Common.Logging;
using ESRI.ArcGIS.Video.Integration.ViewModel;
using log4net;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;

namespace ESRI.ArcGIS.Video.Integration.Controller
{
    public class HardwareAccelerationController : AbstractNotifyPropertyChanged, IHardwareAccelerationController, IDisposable
    {
        private static readonly ILog log = ApplicationLog.GetLog(typeof(HardwareAccelerationController));
        #region Members
        /// <summary>
        /// Source of the video collection; each Videos entry supplies the player window and frame
        /// that the settings are applied to.
        /// </summary>
        ESRI.ArcGIS.Video.Integration.ViewModel.MasterVideoVM masterVideoVM;
        #endregion
        #region Constructor
        public HardwareAccelerationController(ESRI.ArcGIS.Video.Integration.ViewModel.MasterVideoVM master)
        {
            this.masterVideoVM = master;
            // Subscribing to its own event sends every property change through the handler below;
            // Dispose removes this subscription.
            PropertyChanged += HardwareAccelerationController_PropertyChanged;
        }
        #endregion

        #region Properties
        /// <summary>
        /// True only on tier 0, e.g. a Tier value of 0x00020000 shifts to 2 and gives false, while
        /// 0 gives true.
        /// </summary>
        private bool ForceSoftwareRendering
        {
            get
            {
                var tier = (RenderCapability.Tier >> 16);
                return (tier == 0);
            }
        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Maps tiers 0, 1 and 2 to descriptive text; any other tier value returns an empty string.
        /// </summary>
        private string GetRenderCapabilityInfo()
        {
            string hardwareAccelerationInfo = string.Empty;
            var res = this.GetRenderCapability();
            if (res == 0)
            {
                hardwareAccelerationInfo = "Render Capability Tier 0: No graphics hardware acceleration.";
            }
            else if (res == 1)
            {
                hardwareAccelerationInfo = "Render Capability Tier 1: Some graphics features use graphics hardware acceleration.";
            }
            else if (res == 2)
            {
                hardwareAccelerationInfo = "Render Capability Tier 2: Most graphics features use graphics hardware acceleration.";
            }
            return hardwareAccelerationInfo;
        }

        /// <summary>
        /// Builds the tier text the same way as GetRenderCapabilityInfo, without the tier prefix,
        /// then adds one line for each video window before showing it all in a message box.
        /// </summary>
        private void GetHardwareAccelerationInfo()
        {
            string hardwareAccelerationInfo = string.Empty;

            var res = this.GetRenderCapability();
            if (res == 0)
            {
                hardwareAccelerationInfo = "No graphics hardware acceleration.";
            }
            else if (res == 1)
            {
                hardwareAccelerationInfo = "Some graphics features use graphics hardware acceleration.";
            }
            else if (res == 2)
            {
                hardwareAccelerationInfo = "Most graphics features use graphics hardware acceleration.";
            }

            var info = string.Empty;

            foreach (var video in masterVideoVM.Videos)
            {
                // A window without an HwndSource, for example one that has not been shown yet, is
                // left out of the report.
                var hwndSrc = System.Windows.PresentationSource.FromVisual(video.VideoPlayerWindow) as HwndSource;
                if (hwndSrc != null)
                {
                    var hwndTarget = hwndSrc.CompositionTarget;
                    info += video.VideoItem.VideoItemInfo.ShortName + ": " + hwndTarget.RenderMode.ToString() + Environment.NewLine;
                }
            }

            // "Process" shows the process-wide RenderOptions value, while "Target" shows this
            // controller's chosen mode, so the two can differ when a choice has not been applied.
            MessageBox.Show("Depending on the machine configuration and the application, software rendering may be faster than using hardware acceleration." +
                  Environment.NewLine + Environment.NewLine +
                  hardwareAccelerationInfo + Environment.NewLine + "Process: " + RenderOptions.ProcessRenderMode + Environment.NewLine + "Target: " + this.ProcessRenderMode + Environment.NewLine +
                    Environment.NewLine + info,
                      "Performance", MessageBoxButton.OK, MessageBoxImage.Information);
        }
        #endregion

        #region Commands
        ICommand getHardwareAccelerationInfoCommand;
        public ICommand GetHardwareAccelerationInfoCommand
        {
            get
            {
                // The command is created on the first get and cached, so later bindings share one
                // instance.
                if (this.getHardwareAccelerationInfoCommand == null)
                {
                    this.getHardwareAccelerationInfoCommand = new RelayCommand(
                        () =>
                        {
                            GetHardwareAccelerationInfo();
                        },
                        () => CanGetHardwareAcceleration());
                }

                return this.getHardwareAccelerationInfoCommand;
            }
        }

        /// <summary>
        /// Always returns true, so the info command is never disabled.
        /// </summary>
        private bool CanGetHardwareAcceleration()
        {
            return true;
        }
        #endregion

        #region Event handling
        /// <summary>
        /// Dispatches on the property name; names other than the two handled here are ignored.
        /// </summary>
        void HardwareAccelerationController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == "ProcessRenderMode")
                {
                    // If RenderCapability Tier 0, ignore the user input
                    if (!ForceSoftwareRendering)
                    {
                        this.SetProcessRenderModeForAllHwndTargets();
                    }
                    else
                    {
                        // On tier 0 the user's choice is not applied; it is overwritten with
                        // SoftwareOnly through the property setter, which raises PropertyChanged
                        // again.
                        this.ProcessRenderMode = RenderMode.SoftwareOnly;
                    }
                }
                else if (e.PropertyName == "BitmapScalingMode")
                {
                    this.SetBitmapScalingMode();
                }
            }
            catch (Exception ex)
            {
                // Exceptions from applying a setting are logged here and are not returned to the
                // code that set the property.
                log.Error(ex.Message, ex);
            }
        }
        #endregion Event handling
        #region Properties
        RenderMode processRenderMode;
        /// <summary>
        /// The setter stores the value, then raises the change with both the old and the new value,
        /// which starts the handler above.
        /// </summary>
        public RenderMode ProcessRenderMode
        {
            get
            {
                return this.processRenderMode;
            }
            set
            {
                var old = this.processRenderMode;
                this.processRenderMode = value;
                this.OnPropertyChanged("ProcessRenderMode", old, value);
            }
        }

        BitmapScaling bitmapScalingMode;
        public BitmapScaling BitmapScalingMode
        {
            get
            {
                return this.bitmapScalingMode;
            }
            set
            {
                var old = this.bitmapScalingMode;
                this.bitmapScalingMode = value;
                this.OnPropertyChanged("BitmapScalingMode", old, value);
            }
        }

        /// <summary>
        /// Maps each controller enum value to the WPF BitmapScalingMode of the same name and sets
        /// it on each video's frame; a value outside the six listed leaves the frames as they are.
        /// </summary>
        public void SetBitmapScalingMode()
        {
            foreach (var video in masterVideoVM.Videos)
            {
                var videoFrame = video.VideoPlayerWindow.VideoFrameControl.VideoFrame;

                if (this.BitmapScalingMode == BitmapScaling.HighQuality)
                {
                    RenderOptions.SetBitmapScalingMode(videoFrame, System.Windows.Media.BitmapScalingMode.HighQuality);
                }
                else if (this.BitmapScalingMode == BitmapScaling.Linear)
                {
                    RenderOptions.SetBitmapScalingMode(videoFrame, System.Windows.Media.BitmapScalingMode.Linear);
                }
                else if (this.BitmapScalingMode == BitmapScaling.LowQuality)
                {
                    RenderOptions.SetBitmapScalingMode(videoFrame, System.Windows.Media.BitmapScalingMode.LowQuality);
                }
                else if (this.BitmapScalingMode == BitmapScaling.Fant)
                {
                    RenderOptions.SetBitmapScalingMode(videoFrame, System.Windows.Media.BitmapScalingMode.Fant);
                }
                else if (this.BitmapScalingMode == BitmapScaling.NearestNeighbor)
                {
                    RenderOptions.SetBitmapScalingMode(videoFrame, System.Windows.Media.BitmapScalingMode.NearestNeighbor);
                }
                else if (this.BitmapScalingMode == BitmapScaling.Unspecified) // default
                {
                    RenderOptions.SetBitmapScalingMode(videoFrame, System.Windows.Media.BitmapScalingMode.Unspecified);
                }
            }
        }

        /// <summary>
        /// Trace: with SoftwareOnly chosen, the process mode and every window become SoftwareOnly;
        /// with Default on tier 1 or 2, both become Default; with Default on tier 0, the property
        /// is rewritten to SoftwareOnly, so the loop below sets the windows to SoftwareOnly.
        /// </summary>
        public void SetProcessRenderModeForAllHwndTargets()
        {
            if (this.processRenderMode == RenderMode.SoftwareOnly)
            {
                RenderOptions.ProcessRenderMode = RenderMode.SoftwareOnly;
            }
            else
            {
                if (this.ForceSoftwareRendering)
                {
                    this.ProcessRenderMode = RenderMode.SoftwareOnly;
                }
                else
                {
                    RenderOptions.ProcessRenderMode = RenderMode.Default;
                }
            }

            // The loop reads ProcessRenderMode after the block above, so any tier 0 rewrite is
            // what the windows receive; windows without an HwndSource are skipped.
            foreach (var video in masterVideoVM.Videos)
            {
                var hwndSrc = System.Windows.PresentationSource.FromVisual(video.VideoPlayerWindow) as HwndSource;
                if (hwndSrc != null)
                {
                    var hwndTarget = hwndSrc.CompositionTarget;
                    if (this.ProcessRenderMode == RenderMode.SoftwareOnly)
                    {
                        hwndTarget.RenderMode = RenderMode.SoftwareOnly;
                    }
                    else if (this.ProcessRenderMode == RenderMode.Default)
                    {
                        hwndTarget.RenderMode = RenderMode.Default;
                    }
                }
            }
        }
        /// <summary>
        /// Returns 0 if Render Capability Tier 0: No graphics hardware acceleration.
        /// Returns 1 if Render Capability Tier 1: Some graphics features use graphics hardware acceleration.
        /// Returns 2 if Render Capability Tier 2: Most graphics features use graphics hardware acceleration.
        /// 
        /// Note: Apps may perform better using software rendering rather than using hardware acceleration.
        /// </summary>
        /// <returns></returns>
        public int GetRenderCapability()
        {
            // WPF keeps the tier number in the high word of Tier, so shifting right by 16 gives 0,
            // 1 or 2.
            return RenderCapability.Tier >> 16;
        }

        #endregion
        #region IDisposable Members
        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool disposed = false;

        ~HardwareAccelerationController()
        {
            this.Dispose(false);
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the 
        // runtime from inside the finalizer and you should not reference 
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
            // Check to see if Dispose has already been called.
            if (!this.disposed)
            {
                // If disposing equals true, dispose all managed 
                // and unmanaged resources.
                if (disposing)
                {
                    // Removes the self-subscription added in the constructor, so later property
                    // sets no longer apply settings to the windows.
                    this.PropertyChanged -= HardwareAccelerationController_PropertyChanged;
                }
            }
            disposed = true;
        }
        #endregion
    }
}
