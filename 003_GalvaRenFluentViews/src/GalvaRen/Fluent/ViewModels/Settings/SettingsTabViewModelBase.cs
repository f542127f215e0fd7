using GalvaRen.Models;

namespace GalvaRen.Fluent.ViewModels.Settings;

/// <summary>
/// What every settings tab binds: the settings file, and whether start-up arguments made it read-only.
/// </summary>
public abstract class SettingsTabViewModelBase : ViewModelBase
{
	public PersistentConfig Settings => Services.Config;

	public bool IsReadOnly => Settings.IsOverridden;
}
