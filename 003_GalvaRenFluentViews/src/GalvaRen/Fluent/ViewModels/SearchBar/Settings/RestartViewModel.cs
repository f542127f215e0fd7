/*
 * A restart notice for search results: its message and a command that restarts the application.
 */
using System.Windows.Input;
using GalvaRen.Fluent.Helpers;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.SearchBar.Settings;

public class RestartViewModel(string message) : ViewModelBase
{
	public string Message { get; } = message;

	public ICommand RestartCommand { get; } = ReactiveCommand.Create(AppLifetimeHelper.Restart);
}
