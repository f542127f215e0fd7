using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Models;
using GalvaRen.Stubs.HardwareWallet;
using GalvaRen.Wallets;
using NBitcoin;
using QRCoder;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Receive;

/// <summary>
/// An address given out: its text, its labels and its QR code.
/// </summary>
public class ReceiveAddressViewModel : RoutableViewModel
{
	/// <summary>
	/// The groups of four of a SegWit address: as many as a line of the dialog shows.
	/// </summary>
	private const int MaxAddressGroups = 11;

	public ReceiveAddressViewModel(Wallet wallet, AddressKey key)
	{
		Title = "Address Awaiting Payment";
		EnableBack = true;
		EnableCancel = true;
		Address = wallet.GetAddress(key).ToString();
		var groups = Address.Chunk(4).Select(c => new string(c)).ToArray();
		FormattedAddress = string.Join(" ", groups.Length > MaxAddressGroups ? [.. groups[..5], "…", .. groups[^5..]] : groups);
		Labels = key.Labels;
		IsAutoCopyEnabled = Services.Config.AutoCopy;
		QrCode = Observable.Start(() => CreateMatrix(Address), RxApp.TaskpoolScheduler).ObserveOn(RxApp.MainThreadScheduler);
		CopyAddressCommand = ReactiveCommand.CreateFromTask(CopyAsync);
		IsHardwareWallet = wallet.File.Type == WalletType.Hardware;
		ShowOnHwWalletCommand = ReactiveCommand.CreateFromTask(() => ShowOnHwWalletAsync(wallet, key));
		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());
	}

	public string Address { get; }

	/// <summary>
	/// The address in groups of four characters, easier to compare, with an ellipsis for the middle groups
	/// of a longer address (Taproot); the tooltip shows it whole.
	/// </summary>
	public string FormattedAddress { get; }

	public bool ShowAddressToolTip => FormattedAddress != Address;

	public IReadOnlyList<string> Labels { get; }

	public IObservable<bool[,]> QrCode { get; }

	public bool IsAutoCopyEnabled { get; }

	public bool IsHardwareWallet { get; }

	public ICommand ShowOnHwWalletCommand { get; }

	public ICommand CopyAddressCommand { get; }

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		if (!isInHistory && IsAutoCopyEnabled)
		{
			_ = CopyAsync();
		}
	}

	/// <summary>
	/// The QR code's modules, quiet zone included: true where a module is dark.
	/// </summary>
	public static bool[,] CreateMatrix(string text)
	{
		using var data = QRCodeGenerator.GenerateQrCode(text, QRCodeGenerator.ECCLevel.M);
		var rows = data.ModuleMatrix;
		var matrix = new bool[rows.Count, rows.Count];
		for (var y = 0; y < rows.Count; y++)
		{
			for (var x = 0; x < rows.Count; x++)
			{
				matrix[y, x] = rows[y][x];
			}
		}

		return matrix;
	}

	/// <summary>
	/// Has the wallet's device show the address, so the user can check it there; tells when it can't or shows another.
	/// </summary>
	private async Task ShowOnHwWalletAsync(Wallet wallet, AddressKey key)
	{
		string? error;
		try
		{
			// The setting is read again each time, as plugging the device in would show.
			var setting = ConfigFile.Load<PersistentConfig>(Services.Config.FilePath).HardwareWalletDevice;
			var device = HardwareWalletDevice.Enumerate(setting).FirstOrDefault(d => d.Fingerprint.ToString() == wallet.File.MasterFingerprint);
			var type = key.ScriptType == GalvaRen.Wallets.ScriptType.SegWit ? ScriptPubKeyType.Segwit : ScriptPubKeyType.TaprootBIP86;
			var shown = device is null ? null : await Task.Run(() => device.DisplayAddress(wallet.GetKeyPath(key), type, wallet.Network).ToString());
			error = shown is null ? "The hardware wallet of this wallet is not connected. Plug it in, unlock it and try again."
				: shown != Address ? $"The hardware wallet shows {shown}, not this address. Don't use this address."
				: null;
		}
		catch (FormatException ex)
		{
			error = ex.Message;
		}

		if (error is not null)
		{
			await this.ShowErrorAsync("Show on the hardware wallet", error);
		}
	}

	private async Task CopyAsync()
	{
		if (ApplicationHelper.Clipboard is { } clipboard)
		{
			await clipboard.SetTextAsync(Address);
		}
	}
}
