/*
 * Base class that raises INotifyPropertyChanged for file menu models, plus event arguments that
 * carry a command name.
 */
using System;
using System.ComponentModel;

namespace ESRI.ArcGIS.Video.Integration.FileMenu.Model
{
    public class ModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged Members
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            // Copying the delegate first means an unsubscribe on another thread between the check
            // and the call cannot leave a null to invoke.
            var ev = PropertyChanged;
            if (ev != null) ev(this, args);
        }
        #endregion
    }
    public class FileMenuEventArgs : EventArgs
    {
        /// <summary>
        /// Sets the command name to an empty string instead of null.
        /// </summary>
        public FileMenuEventArgs()
            : this(string.Empty)
        {
        }
        public FileMenuEventArgs(string commandName)
        {
            CommandName = commandName;
        }

        public string CommandName { get; set; }
    }
}
