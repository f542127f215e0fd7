/*
 * Builds, lazily as an iterator, the fixed list of search items: page openers, settings tab
 * shortcuts, toggles bound to persistent config properties, and a restart notice. The toggles and
 * the restart notice are ContentSearchItems that show a control in place. The restart notice's
 * IsShown follows Services.IsRestartNeeded through Services.ConfigChanged, and the search bar
 * refilters when it changes.
 */
using System.Linq.Expressions;
using System.Reactive.Linq;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Scheme;
using GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;
using GalvaRen.Fluent.ViewModels.SearchBar.Settings;
using GalvaRen.Fluent.ViewModels.Settings;
using GalvaRen.Fluent.ViewModels.TransactionBroadcasting;
using GalvaRen.Models;

namespace GalvaRen.Fluent.ViewModels.SearchBar;

/// <summary>
/// The items the search bar offers: each opens a page of the program, or changes a setting in place.
/// </summary>
public static class SearchItemProvider
{
	/// <summary>
	/// Each enumeration creates new items and subscribes to ConfigChanged again.
	/// </summary>
	public static IEnumerable<ISearchItem> GetItems()
	{
		// Each lambda builds a fresh page view model on every run. The console clears the home
		// screen's stack; the other two open on the dialog screen.
		yield return new ActionableItem("Scheme Console", "Run Scheme scripts", () => RoutableViewModel.NavigateTo(new SchemeConsoleViewModel(), NavigationTarget.HomeScreen, NavigationMode.Clear), "Advanced", ["scheme", "console", "script", "repl", "lisp"]) { Icon = "entities_regular" };
		yield return new ActionableItem("Broadcast Transaction", "Broadcast a signed transaction from a file or the clipboard", () => RoutableViewModel.NavigateTo(new LoadTransactionViewModel(), NavigationTarget.DialogScreen), "Advanced", ["broadcast", "transaction", "load", "import", "hex", "psbt", "send"]) { Icon = "clipboard_text_regular" };
		yield return new ActionableItem("About: Advanced Information", "Coordinator, Bitcoin node and hardware-wallet interface versions", () => RoutableViewModel.NavigateTo(new AboutAdvancedInfoViewModel(), NavigationTarget.DialogScreen), "Help", ["about", "version", "coordinator", "advanced", "hwi"]) { Icon = "info_regular" };

		// The settings are kept in an array because the restart item below reuses their titles and
		// keywords.
		ISearchItem[] settings =
		[
			new ActionableItem("Settings", "Appearance, network, coordinator, connections", () => SettingsPageViewModel.Open(), "Settings", ["settings", "preferences", "options", "reset"]) { Icon = "settings_regular" },
			new ActionableItem("Bitcoin", "Network", () => SettingsPageViewModel.Open(1), "Settings", ["settings", "bitcoin", "network", "mainnet", "testnet", "regtest"]) { Icon = "settings_regular" },
			new ActionableItem("Coordinator", "Coordinator URI, max mining fee rate, min input count", () => SettingsPageViewModel.Open(2), "Settings", ["settings", "coordinator", "coinjoin", "uri", "fee", "input"]) { Icon = "settings_regular" },
			new ActionableItem("Connections", "Exchange rate, fee rate and broadcast providers, Tor", () => SettingsPageViewModel.Open(3), "Settings", ["settings", "connections", "exchange", "rate", "fee", "broadcast", "provider", "tor"]) { Icon = "settings_regular" },
			Toggle("Dark mode", x => x.DarkModeEnabled, ["theme", "dark", "light", "appearance"]),
			Toggle("Run when computer starts", x => x.RunOnSystemStartup, ["startup", "autostart", "login"]),
			Toggle("Run in background when window closed", x => x.HideOnClose, ["background", "hide", "close", "tray"]),
			Toggle("Auto copy addresses", x => x.AutoCopy, ["copy", "clipboard", "address"]),
			Toggle("Auto paste addresses", x => x.AutoPaste, ["paste", "clipboard", "address"]),
			Toggle("Auto download new version", x => x.DownloadNewVersion, ["update", "download", "version"]),
			Toggle("Enable GPU", x => x.EnableGpu, ["gpu", "graphics", "render"]),
		];
		foreach (var item in settings)
		{
			yield return item;
		}

		// Shows beside whichever settings the search finds, while a change waits for a restart.
		var restart = new ContentSearchItem(new RestartViewModel("Changes will be applied after restarting the application."), "", "Settings", [.. settings.SelectMany(i => i.Keywords.Prepend(i.Title)), "restart"]);
		// StartWith sets the initial visibility; after that, each config change reads
		// IsRestartNeeded again.
		Services.ConfigChanged.Select(_ => Services.IsRestartNeeded).StartWith(Services.IsRestartNeeded).Subscribe(x => restart.IsShown = x);
		yield return restart;
	}

	/// <summary>
	/// The selector must be a plain property access, because Setting reads it as a MemberExpression
	/// over a PropertyInfo. Each toggle gets the extra keyword "settings" and is disabled while
	/// Config.IsOverridden is set.
	/// </summary>
	private static ContentSearchItem Toggle(string title, Expression<Func<PersistentConfig, bool>> setting, string[] keywords) =>
		new(new Setting<PersistentConfig, bool>(Services.Config, setting), title, "Settings", ["settings", .. keywords], !Services.Config.IsOverridden) { Icon = "settings_regular" };
}
