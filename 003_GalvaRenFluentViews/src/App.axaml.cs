/*
 * Sets up the application once the framework is ready. It applies the light or dark theme from the
 * config. When the matching config entries change, it reapplies the theme or updates the
 * run-at-startup setting. On a desktop lifetime it starts the backend and then creates the main
 * window.
 */
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Markup.Xaml;
using Avalonia.Styling;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.Views;

namespace GalvaRen.Fluent;

public class App : Application
{
	public override void Initialize()
	{
		AvaloniaXamlLoader.Load(this);
	}

	public override void OnFrameworkInitializationCompleted()
	{
		ApplyTheme();
		// The handler receives the changed setting's name; names other than these two are ignored.
		Services.ConfigChanged.Subscribe(name =>
		{
			if (name == nameof(Services.Config.DarkModeEnabled))
			{
				ApplyTheme();
			}
			else if (name == nameof(Services.Config.RunOnSystemStartup))
			{
				StartupHelper.Apply(Services.Config.RunOnSystemStartup);
			}
		});

		if (ApplicationLifetime is IClassicDesktopStyleApplicationLifetime desktop)
		{
			Services.StartBackend();
			desktop.MainWindow = new MainWindow { DataContext = new MainViewModel() };
		}

		base.OnFrameworkInitializationCompleted();
	}

	private void ApplyTheme() => RequestedThemeVariant = Services.Config.DarkModeEnabled ? ThemeVariant.Dark : ThemeVariant.Light;
}
