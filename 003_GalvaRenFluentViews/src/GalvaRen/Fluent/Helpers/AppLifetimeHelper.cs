/*
 * Every path ends in StartProgram, which launches a new process with the given arguments. Restart
 * then shuts this instance down. StartCrashReport first logs the exception and writes it as JSON
 * to the data folder.
 */
using System.Diagnostics;
using Avalonia;
using Avalonia.Controls.ApplicationLifetimes;
using GalvaRen.Logging;
using GalvaRen.Models;

namespace GalvaRen.Fluent.Helpers;

/// <summary>
/// Starts the program again: to restart it, or in crash-report mode after an unhandled exception.
/// </summary>
public static class AppLifetimeHelper
{
	public static void Restart()
	{
		StartProgram(Services.StartArgs);
		(Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.Shutdown();
	}

	public static void StartCrashReport(Exception ex)
	{
		Logger.LogError(ex);
		var path = Path.Combine(Services.DataDir, "CrashReport.json");
		File.WriteAllText(path, SerializableException.Serialize(new SerializableException(ex)));
		// Any earlier crash-report argument is dropped, so the new process gets exactly one,
		// pointing at the file just written.
		StartProgram([.. Services.StartArgs.Where(a => !a.StartsWith("--crashreport=", StringComparison.Ordinal)), $"--crashreport={path}"]);
	}

	public static void StartProgram(IEnumerable<string> args)
	{
		var startInfo = new ProcessStartInfo(Environment.ProcessPath!) { UseShellExecute = false };
		// When the program runs through the dotnet host, the process path is the host, so the
		// program's assembly must be the first argument for the host to start it.
		if (Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet")
		{
			startInfo.ArgumentList.Add(typeof(AppLifetimeHelper).Assembly.Location);
		}

		foreach (var arg in args)
		{
			startInfo.ArgumentList.Add(arg);
		}

		Process.Start(startInfo);
	}
}
