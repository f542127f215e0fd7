/*
 * Appends timestamped, level-tagged lines to Logs.txt in the folder passed to Init, and Init
 * creates that folder. Anything logged before Init is dropped silently. A shared lock keeps
 * threads of this process from interleaving their lines.
 */
namespace GalvaRen.Logging;

/// <summary>
/// Writes the program's log lines to Logs.txt in the data folder.
/// </summary>
public static class Logger
{
	private static readonly object Lock = new();

	public static string? FilePath { get; private set; }

	public static void Init(string dataDir)
	{
		Directory.CreateDirectory(dataDir);
		FilePath = Path.Combine(dataDir, "Logs.txt");
	}

	public static void LogInfo(string message) => Log("INFO", message);

	public static void LogWarning(string message) => Log("WARNING", message);

	public static void LogError(string message) => Log("ERROR", message);

	public static void LogError(Exception ex) => Log("ERROR", ex.ToString());

	private static void Log(string level, string message)
	{
		if (FilePath is null)
		{
			return;
		}

		lock (Lock)
		{
			// Each call opens the file, appends one line and closes it again.
			File.AppendAllText(FilePath, $"{DateTimeOffset.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {message}{Environment.NewLine}");
		}
	}
}
