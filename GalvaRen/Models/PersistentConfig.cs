namespace GalvaRen.Models;

/// <summary>
/// The program's settings, kept in Config.json in the data folder.
/// </summary>
public class PersistentConfig : ConfigFile
{
	public string Network { get; set; } = "Main";
}
