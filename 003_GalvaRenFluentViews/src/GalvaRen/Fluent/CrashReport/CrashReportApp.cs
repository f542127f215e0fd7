/*
 * Avalonia application that shows a crash report for an exception passed to its constructor, by
 * wrapping it in a view model and opening it as the main desktop window.
 */
using Avalonia;
using Avalonia.Markup.Xaml;
using Avalonia.Controls.ApplicationLifetimes;
using GalvaRen.Fluent.CrashReport.ViewModels;
using GalvaRen.Fluent.CrashReport.Views;
using GalvaRen.Models;

namespace GalvaRen.Fluent.CrashReport;

public class CrashReportApp : Application
{
	private readonly SerializableException? _serializableException;

	public CrashReportApp()
	{
		Name = "Wasabi Wallet Crash Report";
	}

	/// <summary>
	/// Chains to the parameterless constructor so the application name is still set.
	/// </summary>
	public CrashReportApp(SerializableException exception)
		: this()
	{
		_serializableException = exception;
	}

	public override void Initialize()
	{
		AvaloniaXamlLoader.Load(this);
	}

	public override void OnFrameworkInitializationCompleted()
	{
		if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
		{
			// With the parameterless constructor the field stays null, so no main window is
			// assigned.
			if (_serializableException != null)
			{
				var vm = new CrashReportWindowViewModel(null, _serializableException);

				desktop.MainWindow = new CrashReportWindow
				{
					DataContext = vm
				};
			}
		}

		base.OnFrameworkInitializationCompleted();
	}
}
