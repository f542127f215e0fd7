/*
 * Covers the persistent config in several ways. A value set on the loaded file is seen by a fresh
 * load, while command-line overrides and changes made after them stay off the file. The
 * coordinator tab rejects bad text and writes through only valid values, and the coordinator
 * connection string is parsed. It also checks that a network change needs a restart and is undone
 * by cancel, that cancel clears field errors, and that dark mode toggles from search. Tests that
 * change Services.Config reset it to defaults at the end.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless.XUnit;
using Avalonia.LogicalTree;
using Avalonia.Styling;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.SearchBar.SearchItems;
using GalvaRen.Fluent.ViewModels.SearchBar.Settings;
using GalvaRen.Fluent.ViewModels.Settings;
using GalvaRen.Models;

namespace GalvaRen.Tests;

public class SettingsTests
{
	[Fact]
	public void SettingsRoundTripThroughTheFileAndOverridesAreNotSaved()
	{
		var path = Path.Combine(Path.GetTempPath(), "galvaren-config-" + Guid.NewGuid().ToString("N"), "Config.json");
		// Loading a missing path yields defaults, and setting a property is enough for a new load
		// to see it.
		var config = ConfigFile.Load<PersistentConfig>(path);
		config.UseTor = TorMode.Disabled;
		config.MaxCoinJoinMiningFeeRate = 12.5m;

		var loaded = ConfigFile.Load<PersistentConfig>(path);
		Assert.Equal((TorMode.Disabled, 12.5m), (loaded.UseTor, loaded.MaxCoinJoinMiningFeeRate));

		// After Override, neither the overridden network nor the AutoPaste change reaches the
		// file, which still reads Main and false.
		loaded.Override(["--datadir=/x", "--network=RegTest", "--enablegpu=maybe"]);
		loaded.AutoPaste = true;
		Assert.True(loaded.IsOverridden);
		Assert.Equal(("RegTest", true), (loaded.Network, loaded.EnableGpu));
		Assert.Equal(("Main", false), (ConfigFile.Load<PersistentConfig>(path).Network, ConfigFile.Load<PersistentConfig>(path).AutoPaste));
	}

	[AvaloniaFact]
	public void CoordinatorTabRefusesBadInput()
	{
		var tab = new CoordinatorTabSettingsViewModel();
		// None of these inputs is accepted, so the shared config keeps its defaults.
		tab.CoordinatorUri = "not a uri";
		tab.CoinJoinMiningFeeRate = "ten";
		tab.AbsoluteMinInputCount = "1";
		Assert.Equal(["Invalid URI."], tab.GetErrors(nameof(tab.CoordinatorUri)).Cast<string>());
		Assert.NotEmpty(tab.GetErrors(nameof(tab.CoinJoinMiningFeeRate)));
		Assert.NotEmpty(tab.GetErrors(nameof(tab.AbsoluteMinInputCount)));
		Assert.Equal(("http://localhost:37127/", 150m, 21), (Services.Config.CoordinatorUri, Services.Config.MaxCoinJoinMiningFeeRate, Services.Config.AbsoluteMinInputCount));

		// A non-http scheme yields null; keys match regardless of case, in any order, with spaces
		// around '=' and newline separators.
		Assert.Null(CoordinatorConnectionString.Parse("CoordinatorUri=ftp://host/;Network=RegTest"));
		Assert.Equal(new CoordinatorConnectionString("http://host:1/", "RegTest"), CoordinatorConnectionString.Parse("Network = RegTest\ncoordinatoruri=http://host:1/"));

		// A valid rate clears the error and is written to the shared config.
		tab.CoinJoinMiningFeeRate = "20.5";
		Assert.Empty(tab.GetErrors(nameof(tab.CoinJoinMiningFeeRate)));
		Assert.Equal(20.5m, Services.Config.MaxCoinJoinMiningFeeRate);
		Services.Config.ResetToDefaults();
	}

	[AvaloniaFact]
	public void NetworkChangeNeedsRestartAndResetReturnsDefaults()
	{
		var main = new MainViewModel();
		SettingsPageViewModel.Open(1);
		var page = Assert.IsType<SettingsPageViewModel>(main.DialogScreen.CurrentPage);
		new Window { Content = page }.Show();
		Assert.False(page.IsModified);

		// Changing the network marks the page modified, and a search for "network" offers the
		// restart item.
		page.BitcoinTabSettings.Settings.Network = "RegTest";
		Assert.True(page.IsModified);
		main.SearchBar.SearchText = "network";
		Assert.Contains(main.SearchBar.Items.SelectMany(g => g.View), i => i is IContentSearchItem { Content: RestartViewModel });

		// Cancel reverts the change to Main and clears the modified state; Next then closes the
		// dialog.
		page.CancelCommand.Execute(null);
		Assert.Equal("Main", Services.Config.Network);
		Assert.False(page.IsModified);
		page.NextCommand!.Execute(null);
		Assert.False(main.DialogScreen.IsDialogOpen);
	}

	[AvaloniaFact]
	public void ResetClearsTheCoordinatorTabsErrors()
	{
		var main = new MainViewModel();
		SettingsPageViewModel.Open(2);
		var page = Assert.IsType<SettingsPageViewModel>(main.DialogScreen.CurrentPage);
		var window = new Window { Content = page };
		window.Show();
		// The box is found by name in the logical tree of the shown window.
		var box = window.GetLogicalDescendants().OfType<TextBox>().First(t => t.Name == "AbsoluteMinInputCountTextBox");
		box.Text = "abc";
		Assert.True(DataValidationErrors.GetHasErrors(box));

		page.CancelCommand.Execute(null);
		// Cancel restores "21" and clears the error; "1" is refused, and "22" is accepted and
		// saved.
		Assert.Equal(("21", false), (box.Text, DataValidationErrors.GetHasErrors(box)));
		box.Text = "1";
		Assert.True(DataValidationErrors.GetHasErrors(box));
		box.Text = "22";
		Assert.Equal((22, false), (Services.Config.AbsoluteMinInputCount, DataValidationErrors.GetHasErrors(box)));
		Services.Config.ResetToDefaults();
	}

	[AvaloniaFact]
	public void DarkModeTogglesFromTheSearchBar()
	{
		var main = new MainViewModel();
		main.SearchBar.SearchText = "dark";
		// "dark" matches exactly one group holding one item, whose content is the boolean theme
		// setting.
		var setting = (Setting<PersistentConfig, bool>)Assert.IsType<ContentSearchItem>(Assert.Single(Assert.Single(main.SearchBar.Items).View)).Content;

		// The theme switches at once and no restart is requested.
		setting.Value = false;
		Assert.Equal(ThemeVariant.Light, Application.Current!.ActualThemeVariant);
		Assert.False(Services.IsRestartNeeded);
		setting.Value = true;
		Assert.Equal(ThemeVariant.Dark, Application.Current.ActualThemeVariant);
	}
}
