/*
 * A WPF window that loads its XAML content in the constructor and keeps one logger for the class.
 */
using System.Windows;
using log4net;
using ESRI.ArcGIS.Video.Common.Logging;

namespace ESRI.ArcGIS.Video.Integration.View
{
	/// <summary>
	/// Interaction logic for VideoXFormWindow.xaml
	/// </summary>
	public partial class VideoXFormWindow : Window
	{
        
        /// <summary>
        /// Static, so every instance shares one logger created for this type.
        /// </summary>
        private static ILog log =  ApplicationLog.GetLog(typeof(VideoXFormWindow));
				
		public VideoXFormWindow()
		{
			this.InitializeComponent();
		}
	}
}
