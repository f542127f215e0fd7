using GalvaRen.Logging;

namespace GalvaRen.Fluent.Helpers;

/// <summary>
/// Adds or removes the desktop's autostart entry (Linux, XDG) that starts the program at login.
/// </summary>
public static class StartupHelper
{
	public static string AutostartFile =>
		Path.Combine(Environment.GetEnvironmentVariable("XDG_CONFIG_HOME") is { Length: > 0 } config ? config : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config"), "autostart", "galvaren.desktop");

	public static void Apply(bool runOnSystemStartup)
	{
		if (!OperatingSystem.IsLinux())
		{
			Logger.LogInfo("Running at system start-up is kept as a setting only on this system.");
			return;
		}

		if (!runOnSystemStartup)
		{
			File.Delete(AutostartFile);
			return;
		}

		List<string> command = [Environment.ProcessPath!];
		if (Path.GetFileNameWithoutExtension(Environment.ProcessPath) == "dotnet")
		{
			command.Add(typeof(StartupHelper).Assembly.Location);
		}

		command.AddRange(Services.StartArgs);
		Directory.CreateDirectory(Path.GetDirectoryName(AutostartFile)!);
		var exec = string.Join(' ', command.Select(Quote)).Replace("\\", "\\\\").Replace("%", "%%");
		File.WriteAllText(AutostartFile, $"[Desktop Entry]\nType=Application\nName=GalvaRen\nExec={exec}\nTerminal=false\n");
	}

	/// <summary>
	/// Quotes an argument as the desktop entry format wants; the value's own escaping comes after.
	/// </summary>
	private static string Quote(string arg) =>
		"\"" + string.Concat(arg.Select(c => c is '"' or '`' or '$' or '\\' ? $"\\{c}" : c.ToString())) + "\"";
}
