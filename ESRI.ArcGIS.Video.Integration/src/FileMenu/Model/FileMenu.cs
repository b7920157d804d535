using System.Collections.ObjectModel;
using System.Windows.Input;
using ESRI.ArcGIS.Video.Integration.FileMenu.Commands;

namespace ESRI.ArcGIS.Video.Integration.FileMenu.Model
{
    /// <summary>
    /// One entry of a menu built from data. Executing its command raises FileMenuClick with the
    /// entry's CommandParameter as the command name.
    /// </summary>
    public class FileMenu : ModelBase
    {
        private string header;
        private string commandParameter;
        /// <summary>
        /// Readonly and never replaced, so a view bound to Items keeps the same collection for as
        /// long as the menu exists.
        /// </summary>
        private readonly ObservableCollection<FileMenu> items = new ObservableCollection<FileMenu>();
        private readonly ICommand command;

        public FileMenu()
        {
            // Built once, so every binding shares one instance; its string argument becomes the
            // event's command name.
            command = new DelegateCommand<string>(OnFileMenuClick);
        }

        public event FileMenuHandler FileMenuClick;

        public string Header
        {
            get { return header; }
            set
            {
                header = value;
                OnPropertyChanged("Header");
            }
        }

        public string CommandParameter
        {
            get { return commandParameter; }
            set
            {
                commandParameter = value;
                OnPropertyChanged("CommandParameter");
            }
        }

        public ObservableCollection<FileMenu> Items
        {
            get { return items; }
        }

        public bool HasChildren
        {
            // Computed from the live count each time; changes to Items raise no notification for
            // this property.
            get { return items.Count > 0; }
        }

        public ICommand Command
        {
            get { return command; }
        }

        private void OnFileMenuClick(string commandName)
        {
            // The local copy stops a handler removed after the null check from causing a null
            // dereference.
            var handler = FileMenuClick;
            if (handler != null) handler(this, new FileMenuEventArgs(commandName));
        }
    }
}
