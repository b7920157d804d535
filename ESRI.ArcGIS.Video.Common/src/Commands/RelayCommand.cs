using System;
using System.Windows.Input;

namespace ESRI.ArcGIS.Video.Common.Commands
{
  /// <summary>
  /// A generic implementation of the <see cref="ICommand"/> interface that allows a command to be
  /// implemented through delegates rather than through a concrete command object. This is particularly
  /// useful with <a href="http://msdn.microsoft.com/en-us/library/vstudio/dd419663.aspx">WPF commands</a>.
  /// </summary>
  public class RelayCommand : ICommand
  {
    private readonly Action execute;
    private readonly Func<bool> canExecute;

    /// <summary>
    /// Constructor of a command that only needs an execute method.
    /// </summary>
    /// <param name="execute">The method to execute.</param>
    public RelayCommand ( Action execute )
      : this ( execute, null )
    {
    }

    /// <summary>
    /// Constructor that takes both delegates as parameters.
    /// </summary>
    /// <param name="execute">The method to execute.</param>
    /// <param name="canExecute">The method used to decide whether this command can be executed.</param>
    public RelayCommand ( Action execute, Func<bool> canExecute )
    {
      if ( execute == null )
        throw new ArgumentNullException ( "execute" );

      this.execute = execute;
      this.canExecute = canExecute;
    }

    /// <summary>
    /// The parameter assocatiated with this command when CanExecute or Execute are called.
    /// This should be set before this command is called from a WPF Command Binding so you can
    /// access values within CanExecute().
    /// </summary>
    public object CommandParameter { get { return commandParameter; } }

    /// <summary>
    /// This holds whichever parameter arrived last through CanExecute or Execute. WPF calls
    /// CanExecute often, so the value tracks the latest query, not only invocations.
    /// </summary>
    private object commandParameter;

    /// <summary>
    /// Performs the actions required on invokation.
    /// </summary>
    /// <param name="parameter">passed data for a WPF command binding invocation</param>
    public void Execute ( object parameter )
    {
      // The parameter is stored before execute runs so the delegate can read it through
      // CommandParameter.
      commandParameter = parameter;
      execute ();
    }

    /// <summary>
    /// Determines whether this command can be executed.
    /// </summary>
    /// <param name="parameter">stored as the command parameter</param>
    /// <returns>the result of the canExecute delegate</returns>
    public bool CanExecute ( object parameter )
    {
      commandParameter = parameter;
      // Without a canExecute delegate the command is always enabled.
      return canExecute == null || canExecute ();
    }

    /// <summary>
    /// Handles events from the rest of the world to requery whether you can execute this.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      add
      {
        // Handlers are attached only when a canExecute delegate exists. Without one the answer
        // never changes, so requery notifications have nothing to report.
        if ( canExecute != null )
          CommandManager.RequerySuggested += value;
      }

      remove
      {
        if ( canExecute != null )
          CommandManager.RequerySuggested -= value;
      }
    }
  }

  /// <summary>
  /// A generic implementation of the <see cref="ICommand"/> interface that allows a command to be
  /// implemented through delegates rather than through a concrete command object. This is particularly
  /// useful with <a href="http://msdn.microsoft.com/en-us/library/vstudio/dd419663.aspx">WPF commands</a>.
  /// </summary>
  /// <typeparam name="T">A type that will be passed into the Execute method.</typeparam>
  public class RelayCommand<T> : ICommand
  {
    readonly Action<T> _execute = null;
    readonly Predicate<T> _canExecute = null;

    /// <summary>
    /// Initializes a new instance of <see cref="RelayCommand{T}"/>.
    /// </summary>
    /// <param name="execute">Delegate to execute when Execute is called on the command.</param>
    public RelayCommand(Action<T> execute)
      : this(execute, null)
    {
    }

    /// <summary>
    /// Creates a new command.
    /// </summary>
    /// <param name="execute">The execution logic.</param>
    /// <param name="canExecute">The execution status logic.</param>
    public RelayCommand(Action<T> execute, Predicate<T> canExecute)
    {
      if (execute == null)
        throw new ArgumentNullException("execute");

      _execute = execute;
      _canExecute = canExecute;
    }

    public bool CanExecute(object parameter)
    {
      // The parameter is cast to T. A wrong type throws InvalidCastException, and null throws when
      // T is a non-nullable value type.
      return _canExecute == null || _canExecute((T)parameter);
    }

    /// <summary>
    /// Handles events from the rest of the world to requery whether you can execute this.
    /// </summary>
    public event EventHandler CanExecuteChanged
    {
      add
      {
        // Handlers are attached only when a predicate exists, as in the non-generic command.
        if (_canExecute != null)
          CommandManager.RequerySuggested += value;
      }
      remove
      {
        if (_canExecute != null)
          CommandManager.RequerySuggested -= value;
      }
    }

    public void Execute(object parameter)
    {
      // This uses the same cast as CanExecute. This variant does not store the parameter.
      _execute((T)parameter);
    }
  }
}
