/*
 * Shows a found device and, on Next, the naming page prefilled with its name. The options'
 * AfterName then builds a watch-only wallet from the device's fingerprint and its GetXpub on the
 * current network, marks it a hardware wallet and opens the success page. No returns to the
 * previous page.
 */
using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Stubs.HardwareWallet;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.HardwareWallet;

/// <summary>
/// Asks whether the device found is the one to use; Yes goes on to the wallet's name.
/// </summary>
public class DetectedHardwareWalletViewModel : RoutableViewModel
{
	public DetectedHardwareWalletViewModel(HardwareWalletDevice device)
	{
		Title = "Hardware Wallet";
		EnableBack = true;
		EnableCancel = true;
		WalletName = device.Name;

		var options = new WalletCreationOptions
		{
			AfterName = options =>
			{
				var wallet = WalletKeys.CreateWatchOnly(options.WalletName, device.Fingerprint, device.GetXpub, Services.Network);
				wallet.Type = WalletType.Hardware;
				return new AddedWalletPageViewModel(wallet);
			},
		};
		NextCommand = ReactiveCommand.Create(() => Navigate().To(new WalletNamePageViewModel(options) { WalletName = device.Name }));
		NoCommand = ReactiveCommand.Create(() => Navigate().Back());
	}

	public string WalletName { get; }

	public WalletType Type => WalletType.Hardware;

	public ICommand NoCommand { get; }
}
