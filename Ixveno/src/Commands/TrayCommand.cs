/*
 * An ICommand that forwards Execute and CanExecute to delegates given at construction, taking its
 * re-query notices from WPF's CommandManager.
 */
using System;
using System.Windows.Input;

#nullable enable
namespace Ixveno.Commands;
#nullable disable

public class TrayCommand : ICommand
{
	public delegate void ICommandOnExecute(object parameter);
	public delegate bool ICommandOnCanExecute(object parameter);

	private ICommandOnExecute _execute;
	private ICommandOnCanExecute _canExecute;

	public event EventHandler CanExecuteChanged
	{
        // Handlers join RequerySuggested, so WPF asks CanExecute again on its global requery
        // events rather than on a signal from this command.
        add => CommandManager.RequerySuggested += value;
        remove => CommandManager.RequerySuggested -= value;
    }

    public TrayCommand(ICommandOnExecute onExecuteMethod, ICommandOnCanExecute onCanExecuteMethod)
	{
		_execute = onExecuteMethod;
		_canExecute = onCanExecuteMethod;
	}

	public bool CanExecute(object parameter)
	{
		// Neither delegate is checked for null, so both must be supplied.
		return _canExecute.Invoke(parameter);
	}

	public void Execute(object parameter)
	{
		_execute(parameter);
	}
}
