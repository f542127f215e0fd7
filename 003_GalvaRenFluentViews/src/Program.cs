/*
 * Entry point that either runs the wallet app or, with a crashreport argument, shows a crash
 * report window for an exception read from that file. Both paths share Configure, which chooses
 * rendering modes from the EnableGpu setting, adds the Inter font and ReactiveUI, and sends
 * Avalonia's log to the program's own log.
 */
using Avalonia;
using Avalonia.ReactiveUI;
using GalvaRen.Fluent.CrashReport;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Logging;
using GalvaRen.Models;

namespace GalvaRen.Fluent;

public static class Program
{
	/// <summary>
	/// Starts the program; with --crashreport=FILE it shows the serialized exception in that file instead.
	/// </summary>
	[STAThread]
	public static int Main(string[] args)
	{
		// Services must be initialized first, because both the crash report branch and Configure
		// read from it.
		Services.Initialize(args);
		if (Services.GetArgument(args, "crashreport") is { } crashReportFile)
		{
			var exception = SerializableException.Deserialize(File.ReadAllText(crashReportFile));
			Configure(AppBuilder.Configure(() => new CrashReportApp(exception))).StartWithClassicDesktopLifetime(args);
			return 0;
		}

		// An exception on another thread ends the program without passing the catch below.
		AppDomain.CurrentDomain.UnhandledException += (_, e) => AppLifetimeHelper.StartCrashReport((Exception)e.ExceptionObject);
		try
		{
			Logger.LogInfo("Program started.");
			BuildAvaloniaApp().StartWithClassicDesktopLifetime(args);
			Logger.LogInfo("Program stopped.");
			return 0;
		}
		catch (Exception ex)
		{
			// Failures on the UI thread reach this catch, go to StartCrashReport, and end with
			// exit code 1.
			AppLifetimeHelper.StartCrashReport(ex);
			return 1;
		}
	}

	public static AppBuilder BuildAvaloniaApp() => Configure(AppBuilder.Configure<App>());

	/// <summary>
	/// With the GPU enabled, X11 tries GLX and Win32 tries ANGLE EGL, each falling back to software
	/// rendering; otherwise only software rendering is used.
	/// </summary>
	private static AppBuilder Configure(AppBuilder builder) => builder
		.UsePlatformDetect()
		.With(new X11PlatformOptions { RenderingMode = Services.Config.EnableGpu ? [X11RenderingMode.Glx, X11RenderingMode.Software] : [X11RenderingMode.Software] })
		.With(new Win32PlatformOptions { RenderingMode = Services.Config.EnableGpu ? [Win32RenderingMode.AngleEgl, Win32RenderingMode.Software] : [Win32RenderingMode.Software] })
		.WithInterFont()
		.UseReactiveUI()
		.AfterSetup(_ => Avalonia.Logging.Logger.Sink = new AvaloniaLogSink());
}
