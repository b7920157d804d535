/*
 * WPF control shown in ArcMap's video manager dockable window and bound to the extension's master
 * video view model. The nested AddinImpl hosts the control in a Windows Forms ElementHost and
 * passes the host's handle to ArcMap. The control's constructor wires the inner video manager
 * control to the view model in both directions.
 */
using System;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using ESRI.ArcGIS.Desktop.AddIns;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.FullMotionVideoAddin
{
  /// <summary>
  /// Interaction logic for VideoManagerDockableWindow.xaml
  /// </summary>
  public partial class VideoManagerDockableWindow : UserControl
  {
    private static readonly ILog log = ApplicationLog.GetLog(typeof(VideoManagerDockableWindow));

    public class AddinImpl : DockableWindow
    {
      private ElementHost m_windowUI;

      public AddinImpl()
      {
      }

      protected override IntPtr OnCreateChild()
      {
        m_windowUI = new ElementHost();
        m_windowUI.Child = new VideoManagerDockableWindow();
        // ArcMap docks the returned window handle; the ElementHost is kept in a field so Dispose
        // can release it.
        return m_windowUI.Handle;
      }

      protected override void Dispose(bool disposing)
      {
        if (m_windowUI != null)
          m_windowUI.Dispose();

        base.Dispose(disposing);
      }
    }

    public VideoManagerDockableWindow()
    {
      InitializeComponent();
      // With no extension instance, the control is created unbound and the view model is never
      // told about it.
      if (FullMotionVideoExtension.Instance != null)
      {
        this.videoManagerControl.DataContext = FullMotionVideoExtension.Instance.MasterVideoVM;
        FullMotionVideoExtension.Instance.MasterVideoVM.VideoManagerControl = this.videoManagerControl;
      }
    }
  }
}
