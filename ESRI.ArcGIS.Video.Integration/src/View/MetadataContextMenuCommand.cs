/*
 * Builds and opens a one-item Copy context menu each time the command runs, storing the command
 * parameter so the item's click handler can copy from it. The click copies text only when that
 * parameter is a Label whose Content is a non-empty string, and any exception is logged. Each
 * Execute replaces the menu, the item and the stored parameter, so a click acts on the latest
 * call's parameter.
 */
using System;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Imaging;
using ESRI.ArcGIS.Video.Common.Logging;
using log4net;

namespace ESRI.ArcGIS.Video.Integration.View
{
    public class MetadataContextMenuCommand : ICommand
    {
        #region 私有变量
        /// <summary>
        /// 日志
        /// </summary>
        private static readonly ILog log = ApplicationLog.GetLog(typeof(MetadataContextMenuCommand));
        /// <summary>
        /// 元数据菜单
        /// </summary>
        private ContextMenu _metadataContenxtMenu;
        /// <summary>
        /// 菜单项
        /// </summary>
        private MenuItem _testMenuItem;
        /// <summary>
        /// 参数
        /// </summary>
        private object _parameter;
        #endregion

        #region 实现接口
        /// <summary>
        /// 判断命令是否可执行
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        bool ICommand.CanExecute(object parameter)
        {
            // The command is always enabled, whatever the parameter.
            return true;
        }
        /// <summary>
        /// 命令是否可执行的状态改变后触发的事件
        /// </summary>
        event EventHandler ICommand.CanExecuteChanged
        {
            // Handlers are forwarded to CommandManager.RequerySuggested so WPF re-queries
            // CanExecute on its own schedule.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        /// <summary>
        /// 执行命令
        /// </summary>
        /// <param name="parameter">参数</param>
        void ICommand.Execute(object parameter)
        {
            if (null!=_metadataContenxtMenu)
            {
                _metadataContenxtMenu = null;
            }

            // A new menu and item are built on every call rather than reusing the previous ones.
            _metadataContenxtMenu = new ContextMenu();
            // Kept in a field because the click handler receives only the menu item as sender, not
            // the command parameter.
            _parameter = parameter;
            _testMenuItem = new MenuItem { Name="copyToClipboard",Header = "Copy", ToolTip = "Copy cell value", 
                Icon=new Image{Source=new BitmapImage(new Uri(@"pack://application:,,,/ESRI.ArcGIS.Video.Common;component/Images/EditCopy16.png"))}
               };
            _testMenuItem.Click += _testMenuItem_Click;
            _metadataContenxtMenu.Items.Add(_testMenuItem);
            // Setting IsOpen shows the menu at once, without attaching it to any element's
            // ContextMenu property.
            _metadataContenxtMenu.IsOpen = true;
        }
        /// <summary>
        /// 复制菜单单击
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _testMenuItem_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null!=_parameter&&_parameter is Label)
                {
                    Label lblContent = (Label)_parameter;
                    // Non-string content, such as a nested element, or an empty string leaves the
                    // clipboard unchanged.
                    if ((lblContent.Content is string) &&(!string.IsNullOrEmpty((string)lblContent.Content)))
                    {
                        Clipboard.SetText((string)lblContent.Content);
                    }
                }
            }
            catch (Exception ex)
            {
                // Clipboard access can throw; the error is logged and not rethrown.
                MetadataContextMenuCommand.log.Error(ex.Message, ex);
            }
        }
        #endregion
    }
}
