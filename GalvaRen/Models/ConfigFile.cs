using System.Text.Json;
using System.Text.Json.Serialization;

namespace GalvaRen.Models;

/// <summary>
/// A settings object kept as JSON in the data folder: loaded once, saved on every change.
/// </summary>
public abstract class ConfigFile
{
	private static readonly JsonSerializerOptions Options = new() { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

	[JsonIgnore]
	public string FilePath { get; private set; } = "";

	public static T Load<T>(string filePath) where T : ConfigFile, new()
	{
		var config = File.Exists(filePath) ? JsonSerializer.Deserialize<T>(File.ReadAllText(filePath), Options) ?? new T() : new T();
		config.FilePath = filePath;
		if (!File.Exists(filePath))
		{
			config.Save();
		}
		return config;
	}

	public void SaveAs(string filePath)
	{
		FilePath = filePath;
		Save();
	}

	public void Save()
	{
		Directory.CreateDirectory(Path.GetDirectoryName(FilePath)!);
		File.WriteAllText(FilePath, JsonSerializer.Serialize(this, GetType(), Options));
	}
}
