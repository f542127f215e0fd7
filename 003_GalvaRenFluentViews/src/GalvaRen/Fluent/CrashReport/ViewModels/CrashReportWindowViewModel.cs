/*
 * Backs the crash report window, which shows the failure's message and trace and lets the user
 * copy the trace or open the issues page. Next only shuts the program down, while Cancel starts
 * the program normally and then shuts down.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.HelpAndSupport;
using GalvaRen.Models;
using ReactiveUI;

namespace GalvaRen.Fluent.CrashReport.ViewModels;

public class CrashReportWindowViewModel : ViewModelBase
{
	public CrashReportWindowViewModel(object? context, SerializableException exception)
	{
		Trace = exception.ToString();
		Caption = $"A problem has occurred and the program has closed: {exception.Message}";
		CopyTraceCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			// Without a main window there is no clipboard, and copying does nothing.
			if (ApplicationHelper.Clipboard is { } clipboard)
			{
				await clipboard.SetTextAsync(Trace);
			}
		});
		OpenGitHubRepoCommand = ReactiveCommand.Create(() => LinkViewModel.OpenBrowser(Link));
		NextCommand = ReactiveCommand.Create(Close);
		CancelCommand = ReactiveCommand.Create(() =>
		{
			// The crash-report argument is removed so the restarted program opens its normal
			// window instead of this report again.
			AppLifetimeHelper.StartProgram(Services.StartArgs.Where(a => !a.StartsWith("--crashreport=", StringComparison.Ordinal)));
			Close();
		});
	}

	public string Title => "Crash Report";

	public string Caption { get; }

	public string Link => "https://github.com/GalvaRen/GalvaRen/issues";

	public string Trace { get; }

	public bool IsActive => true;

	public bool EnableBack => false;

	public ICommand CopyTraceCommand { get; }

	public ICommand OpenGitHubRepoCommand { get; }

	public ICommand NextCommand { get; }

	public ICommand CancelCommand { get; }

	public ICommand? SkipCommand => null;

	public ICommand? BackCommand => null;

	private static void Close() => (Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
}
