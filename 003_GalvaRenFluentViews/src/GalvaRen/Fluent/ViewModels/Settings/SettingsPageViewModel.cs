using System.Windows.Input;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Settings;

/// <summary>
/// The program's settings in four tabs, opened as a dialog; Done closes it, Cancel resets every setting.
/// </summary>
public class SettingsPageViewModel : RoutableViewModel
{
	private int _selectedTab;
	private bool _isModified;
	private IDisposable? _configChanges;

	public SettingsPageViewModel()
	{
		Title = "Settings";
		EnableCancel = true;
		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());
		CancelCommand = ReactiveCommand.Create(() =>
		{
			Services.Config.ResetToDefaults();
			CoordinatorTabSettings.Reload();
		});
		RestartCommand = ReactiveCommand.Create(AppLifetimeHelper.Restart, this.WhenAnyValue(x => x.IsModified));
	}

	public GeneralSettingsTabViewModel GeneralSettingsTab { get; } = new();

	public BitcoinTabSettingsViewModel BitcoinTabSettings { get; } = new();

	public CoordinatorTabSettingsViewModel CoordinatorTabSettings { get; } = new();

	public ConnectionsSettingsTabViewModel ConnectionsSettingsTab { get; } = new();

	public bool IsReadOnly => Services.Config.IsOverridden;

	public int SelectedTab
	{
		get => _selectedTab;
		set => this.RaiseAndSetIfChanged(ref _selectedTab, value);
	}

	/// <summary>
	/// Whether a setting changed that takes effect only after a restart.
	/// </summary>
	public bool IsModified
	{
		get => _isModified;
		private set => this.RaiseAndSetIfChanged(ref _isModified, value);
	}

	public ICommand RestartCommand { get; }

	/// <summary>
	/// Opens the page on the given tab (0 General, 1 Bitcoin, 2 Coordinator, 3 Connections).
	/// </summary>
	public static void Open(int tab = 0) => NavigateTo(new SettingsPageViewModel { SelectedTab = tab }, NavigationTarget.DialogScreen, NavigationMode.Clear);

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		IsModified = Services.IsRestartNeeded;
		_configChanges = Services.ConfigChanged.Subscribe(_ => IsModified = Services.IsRestartNeeded);
	}

	public override void OnNavigatedFrom(bool isInHistory)
	{
		base.OnNavigatedFrom(isInHistory);
		_configChanges?.Dispose();
	}
}
