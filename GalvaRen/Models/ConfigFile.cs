/*
 * Base for settings classes saved as indented JSON, with enums written by name. Load reads the
 * file, or creates it with defaults, and records its path. From then on, each setter routed
 * through Set saves the whole object and raises PropertyChanged. While deserializing, FilePath is
 * still empty, so those setters don't save. After Override, no change is written for the rest of
 * the run.
 */
using System.ComponentModel;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Serialization;
using GalvaRen.Logging;

namespace GalvaRen.Models;

/// <summary>
/// A settings object kept as JSON in the data folder: loaded once, saved on every change.
/// </summary>
public abstract class ConfigFile : INotifyPropertyChanged
{
	private static readonly JsonSerializerOptions Options = new() { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };

	public event PropertyChangedEventHandler? PropertyChanged;

	[JsonIgnore]
	public string FilePath { get; private set; } = "";

	/// <summary>
	/// Whether start-up arguments set some settings for this run: then nothing is saved.
	/// </summary>
	[JsonIgnore]
	public bool IsOverridden { get; private set; }

	public static T Load<T>(string filePath) where T : ConfigFile, new()
	{
		// A file that holds JSON null also yields a fresh default instance.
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

	/// <summary>
	/// Sets the settings named by --name=value arguments (any letter case) for this run only.
	/// </summary>
	public void Override(IEnumerable<string> args)
	{
		foreach (var arg in args.Where(a => a.StartsWith("--", StringComparison.Ordinal) && a.Contains('=')))
		{
			// The name lies between "--" and the first '='. The value is everything after that
			// '=', so a value may itself contain '='.
			var name = arg[2..arg.IndexOf('=')];
			if (Settings().FirstOrDefault(p => p.Name.Equals(name, StringComparison.OrdinalIgnoreCase)) is not { } property)
			{
				continue;
			}

			try
			{
				var value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString(arg[(arg.IndexOf('=') + 1)..]);
				// The flag is set before SetValue, so Set inside the property's setter already
				// skips saving the overridden value.
				IsOverridden = true;
				property.SetValue(this, value);
			}
			catch (Exception ex) when (ex is FormatException or ArgumentException or NotSupportedException)
			{
				Logger.LogWarning($"Ignored the argument {arg}: {ex.Message}");
			}
		}
	}

	public void ResetToDefaults()
	{
		var defaults = Activator.CreateInstance(GetType());
		foreach (var property in Settings())
		{
			// Each value goes through the property's setter, so each setting that changes saves
			// and notifies on its own.
			property.SetValue(this, property.GetValue(defaults));
		}
	}

	/// <summary>
	/// FilePath and IsOverridden aren't serialized, so the copy has no path and its changes are
	/// never saved.
	/// </summary>
	public T Copy<T>() where T : ConfigFile => (T)JsonSerializer.Deserialize(JsonSerializer.Serialize(this, GetType(), Options), GetType(), Options)!;

	protected void Set<T>(ref T field, T value, [CallerMemberName] string name = "")
	{
		if (EqualityComparer<T>.Default.Equals(field, value))
		{
			return;
		}

		field = value;
		if (FilePath != "" && !IsOverridden)
		{
			Save();
		}
		// The notification comes after the save, so handlers run with the file already written.
		PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
	}

	private IEnumerable<PropertyInfo> Settings() =>
		GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanWrite && p.GetCustomAttribute<JsonIgnoreAttribute>() is null);
}
