using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Models;
using GalvaRen.Stubs.HardwareWallet;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.AddWallet.HardwareWallet;

/// <summary>
/// Looks for a plugged-in hardware wallet and goes on to it when one is found.
/// </summary>
public class ConnectHardwareWalletViewModel : RoutableViewModel
{
	public ConnectHardwareWalletViewModel()
	{
		Title = "Hardware Wallet";
		EnableBack = true;
		EnableCancel = true;
		NextCommand = ReactiveCommand.CreateFromTask(DetectAsync);
	}

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		if (!isInHistory)
		{
			NextCommand!.Execute(null);
		}
	}

	private async Task DetectAsync()
	{
		IsBusy = true;
		try
		{
			// The setting is read again on every search, as plugging a device in would show.
			var setting = Services.Config.HardwareWalletDevice = ConfigFile.Load<PersistentConfig>(Services.Config.FilePath).HardwareWalletDevice;
			var devices = await Task.Run(() => HardwareWalletDevice.Enumerate(setting));
			if (devices.Count == 0)
			{
				Caption = "No hardware wallet was found. Plug it in, unlock it and search again.";
				return;
			}

			Caption = "Not the right one? Plug in the right device and search again.";
			Navigate().To(new DetectedHardwareWalletViewModel(devices[0]));
		}
		catch (FormatException e)
		{
			Caption = $"The hardware wallet can't be read: {e.Message}";
		}
		finally
		{
			IsBusy = false;
		}
	}
}
