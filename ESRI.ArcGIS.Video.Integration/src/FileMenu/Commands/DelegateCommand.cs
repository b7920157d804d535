/*
 * ICommand that forwards Execute to a typed action and CanExecute to an optional predicate, and
 * raises CanExecuteChanged only when asked.
 */
using System;
using System.Windows.Input;

namespace ESRI.ArcGIS.Video.Integration.FileMenu.Commands
{
    public class DelegateCommand<T> : ICommand
    {
        readonly System.Action<T> _execute;
        readonly Predicate<object> _canExecute;

        #region ICommand Members
        public DelegateCommand(Action<T> execute)
            : this(execute, null)
        {
        }

        public DelegateCommand(Action<T> execute, Predicate<object> canExecute)
        {
            this._execute = execute;
            this._canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public virtual bool CanExecute(object parameter)
        {
            return _canExecute == null ? true : _canExecute.Invoke(parameter);
        }

        public virtual void Execute(object parameter)
        {
            // The parameter must be a T, or null when T is a reference type; otherwise the cast
            // throws.
            _execute((T)parameter);
        }

        /// <summary>
        /// Call this when the predicate's inputs change so that bound controls query CanExecute
        /// again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            if (this.CanExecuteChanged != null)
                CanExecuteChanged(this, EventArgs.Empty);
        }

        #endregion
    }
}
