using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using QRCoder;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Receive;

/// <summary>
/// An address given out: its text, its labels and its QR code.
/// </summary>
public class ReceiveAddressViewModel : RoutableViewModel
{
	public ReceiveAddressViewModel(Wallet wallet, AddressKey key)
	{
		Title = "Address Awaiting Payment";
		EnableBack = true;
		EnableCancel = true;
		Address = wallet.GetAddress(key).ToString();
		FormattedAddress = string.Join(" ", Address.Chunk(4).Select(c => new string(c)));
		Labels = key.Labels;
		IsAutoCopyEnabled = Services.Config.AutoCopy;
		QrCode = Observable.Start(() => CreateMatrix(Address), RxApp.TaskpoolScheduler).ObserveOn(RxApp.MainThreadScheduler);
		CopyAddressCommand = ReactiveCommand.CreateFromTask(CopyAsync);
		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());
	}

	public string Address { get; }

	/// <summary>
	/// The address in groups of four characters, easier to compare; the tooltip shows it whole.
	/// </summary>
	public string FormattedAddress { get; }

	public bool ShowAddressToolTip => FormattedAddress != Address;

	public IReadOnlyList<string> Labels { get; }

	public IObservable<bool[,]> QrCode { get; }

	public bool IsAutoCopyEnabled { get; }

	public bool IsHardwareWallet { get; }

	public ICommand? ShowOnHwWalletCommand { get; }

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

	private async Task CopyAsync()
	{
		if (ApplicationHelper.Clipboard is { } clipboard)
		{
			await clipboard.SetTextAsync(Address);
		}
	}
}
