/*
 * Drives the receive dialogs of an opened wallet. A new address needs at least one label and its
 * key records those labels. The address list shows newest first, and label edits and hides are
 * saved to the wallet file. Addresses drop out of the list once paid. A second case shows an
 * address on a hardware wallet only while the config names a device: success is written to the
 * log, and failure opens an error dialog. Wallet opening and polling come from the statically
 * imported helpers.
 */
using System.Reactive.Linq;
using Avalonia.Headless.XUnit;
using Avalonia.Threading;
using GalvaRen.Fluent;
using GalvaRen.Fluent.ViewModels;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Login;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Fluent.ViewModels.Wallets;
using GalvaRen.Fluent.ViewModels.Wallets.Receive;
using GalvaRen.Logging;
using GalvaRen.Models;
using GalvaRen.Stubs.HardwareWallet;
using GalvaRen.Stubs.Chain;
using GalvaRen.Wallets;
using NBitcoin;
using static GalvaRen.Tests.TestWallets;

namespace GalvaRen.Tests;

/// <summary>
/// Tests that plug the stand-in device in and out run one after another.
/// </summary>
[Collection("Hardware wallet device")]
public class ReceiveTests
{
	/// <summary>
	/// Returns the whole log, or an empty string when no log file exists yet.
	/// </summary>
	private static string Log() => File.Exists(Logger.FilePath) ? File.ReadAllText(Logger.FilePath) : "";

	[AvaloniaFact]
	public async Task NewAddressesGetTheLabelsAndTheListEditsAndHidesThem()
	{
		var (main, page) = await OpenNewWalletAsync("Receive");
		var wallet = page.WalletModel!.Wallet;
		var dialogs = NavigationState.Instance.DialogScreen;

		page.Actions.Single(a => a.Title == "Receive").Command.Execute(null);
		var receive = Assert.IsType<ReceiveViewModel>(dialogs.CurrentPage);
		// Next stays disabled until at least one label is entered.
		Assert.False(receive.NextCommand!.CanExecute(null));
		receive.SuggestionLabels.Labels.Add("alice");
		receive.SuggestionLabels.Labels.Add("rent");
		receive.NextCommand.Execute(null);
		var first = Assert.IsType<ReceiveAddressViewModel>(dialogs.CurrentPage);
		// Only the key just handed out has labels, and it is the first external key, index 0.
		var firstKey = wallet.File.Keys.Single(k => k.Labels.Count > 0);
		Assert.Equal((false, 0), (firstKey.IsInternal, firstKey.Index));
		Assert.Equal(["alice", "rent"], firstKey.Labels);
		Assert.Equal(wallet.GetAddress(firstKey).ToString(), first.Address);
		Assert.True((await first.QrCode.FirstAsync()).Length > 0);

		first.BackCommand.Execute(null);
		// "alice" may appear either on the current page or on a freshly built one, so the check
		// holds whether suggestions refresh in place or not.
		Assert.Contains("alice", receive.SuggestionLabels.Suggestions.Concat(new ReceiveViewModel(wallet).SuggestionLabels.Suggestions));
		receive.SuggestionLabels.Labels.Add("bob");
		receive.NextCommand.Execute(null);
		var second = Assert.IsType<ReceiveAddressViewModel>(dialogs.CurrentPage);
		Assert.NotEqual(first.Address, second.Address);

		second.BackCommand.Execute(null);
		receive.ShowExistingAddressesCommand.Execute(null);
		var list = Assert.IsType<ReceiveAddressesViewModel>(dialogs.CurrentPage);
		// The list shows the newest address first.
		Assert.Equal([second.Address, first.Address], list.Addresses.Select(a => a.Address));

		var row = list.Addresses.Single(a => a.Address == first.Address);
		row.EditLabelsCommand.Execute(null);
		var edit = Assert.IsType<AddressLabelEditViewModel>(dialogs.CurrentPage);
		edit.SuggestionLabels.Labels.Remove("rent");
		edit.SuggestionLabels.Labels.Add("flat");
		edit.NextCommand!.Execute(null);
		// The edit is saved asynchronously, so this waits until the row shows the new label.
		await WaitAsync(() => list.Addresses.Single(a => a.Address == first.Address).Labels.Contains("flat"));
		// The existing row object is updated, not replaced.
		Assert.Same(row, list.Addresses.Single(a => a.Address == first.Address));
		// The labels are reloaded from the wallet manager to prove they were saved, not only
		// shown.
		Assert.Equal(["alice", "flat"], Services.WalletManager.Load(page.Name).Keys.Single(k => k.Index == 0 && !k.IsInternal && k.ScriptType == firstKey.ScriptType).Labels);

		row.HideCommand.Execute(null);
		// Cancelling the confirmation leaves both addresses in the list.
		Assert.IsType<ConfirmHideAddressViewModel>(NavigationState.Instance.CompactDialogScreen.CurrentPage).CancelCommand.Execute(null);
		await WaitAsync(() => NavigationState.Instance.CompactDialogScreen.CurrentPage is null);
		Assert.Equal(2, list.Addresses.Count);
		row.HideCommand.Execute(null);
		Assert.IsType<ConfirmHideAddressViewModel>(NavigationState.Instance.CompactDialogScreen.CurrentPage).NextCommand!.Execute(null);
		await WaitAsync(() => list.Addresses.Count == 1);
		Assert.Equal(second.Address, Assert.Single(list.Addresses).Address);
		Assert.True(Services.WalletManager.Load(page.Name).Keys.Single(k => k.Index == 0 && !k.IsInternal && k.ScriptType == firstKey.ScriptType).IsHidden);

		((LocalChain)Services.Blockchain).Pay(BitcoinAddress.Create(second.Address, wallet.Network), Money.Coins(0.01m));
		// After synchronizing, the payment to the second address makes it used, and used addresses
		// leave the list; the first is already hidden, so the list empties.
		page.WalletModel.Synchronize();
		await WaitAsync(() => list.Addresses.Count == 0);
		Assert.Empty(list.Addresses);
	}

	[AvaloniaFact]
	public async Task HardwareWalletShowsTheAddressOnlyWhileItsDeviceIsPluggedIn()
	{
		var setting = new HardwareWalletDeviceSetting("Stand-in", new Mnemonic(Wordlist.English, WordCount.Twelve).ToString());
		var device = HardwareWalletDevice.Enumerate(setting).Single();
		// A unique name keeps repeated runs from colliding in the shared wallet store.
		var file = WalletKeys.CreateWatchOnly($"Device {Guid.NewGuid():N}", device.Fingerprint, device.GetXpub, Services.Network);
		file.Type = WalletType.Hardware;
		var wallet = new Wallet(file, Services.WalletManager, Services.Blockchain);
		wallet.Login("");
		// The main view model is built and discarded before NavigationState.Instance is read
		// below.
		_ = new MainViewModel();
		var page = new ReceiveAddressViewModel(wallet, wallet.GetNextKey(GalvaRen.Wallets.ScriptType.SegWit, isInternal: false));
		Assert.True(page.IsHardwareWallet);
		var errors = NavigationState.Instance.CompactDialogScreen;
		try
		{
			// With the device named in the saved config, showing the address succeeds and the
			// address is logged.
			Services.Config.HardwareWalletDevice = setting;
			Services.Config.Save();
			page.ShowOnHwWalletCommand.Execute(null);
			await WaitAsync(() => Log().Contains(page.Address));
			Assert.Contains(page.Address, Log());
			Assert.Null(errors.CurrentPage);

			// With the device removed from the config, the same command opens an error dialog
			// instead.
			Services.Config.HardwareWalletDevice = null;
			Services.Config.Save();
			page.ShowOnHwWalletCommand.Execute(null);
			await WaitAsync(() => errors.CurrentPage is not null);
			Assert.IsType<ShowErrorDialogViewModel>(errors.CurrentPage);
		}
		finally
		{
			// The setting is cleared even on failure, so later tests in the collection start with
			// no device.
			Services.Config.HardwareWalletDevice = null;
			Services.Config.Save();
		}
	}
}
