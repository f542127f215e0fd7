/*
 * Shows a built payment for confirmation and sends it. The display properties read from the
 * current Payment, and its setter raises change notices for the values derived from it. Changing
 * coins rebuilds the payment from the shared TransactionInfo and restores the earlier coin choice
 * if the build fails. Sending first checks the password by loading the master key when the wallet
 * isn't watch-only. It then signs in process or on a connected hardware device, broadcasts with
 * the payment's labels, and opens the success page with the history cleared.
 */
using System.Reactive.Linq;
using System.Security.Cryptography;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.CoinControl;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Models;
using GalvaRen.Stubs.HardwareWallet;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Send;

/// <summary>
/// The built payment to confirm: Next checks the password, signs with the wallet's keys and broadcasts.
/// </summary>
public class TransactionPreviewViewModel : RoutableViewModel
{
	private readonly TransactionInfo _info;
	private BuiltPayment _payment;
	private string _password = "";

	public TransactionPreviewViewModel(TransactionInfo info, BuiltPayment payment)
	{
		_info = info;
		_payment = payment;
		Title = "Send - Preview";
		Caption = "Check the payment, then send it";
		EnableBack = true;
		EnableCancel = true;
		// Editing the password clears its error; Skip(1) ignores the value emitted on subscribe.
		this.WhenAnyValue(x => x.Password).Skip(1).Subscribe(_ => SetError(nameof(Password), null));
		ChangeCoinsCommand = ReactiveCommand.CreateFromTask(ChangeCoinsAsync);
		NextCommand = ReactiveCommand.CreateFromTask(SendAsync);
	}

	public string Destination => _info.Destination.ToString();

	public Amount Amount => new(_info.Amount);

	public Amount Fee => new(Payment.Fee);

	public string FeeRateText => $"{Payment.FeeRate.SatoshiPerByte:0.##} sat/vByte";

	public Amount Change => new(Payment.Change);

	public string CoinsText => $"{Payment.SpentCoins.Count} coin(s) of {Payment.SpentCoins.Select(c => c.Amount).Sum().ToDecimal(MoneyUnit.BTC)} BTC";

	public string LabelsText => _info.Labels.Count == 0 ? "none" : string.Join(", ", _info.Labels);

	public bool IsPasswordNeeded => !_info.Wallet.IsWatchOnly;

	public string Password
	{
		get => _password;
		set => this.RaiseAndSetIfChanged(ref _password, value);
	}

	public BuiltPayment Payment
	{
		get => _payment;
		private set
		{
			// Fee, rate, change and coin text are computed from Payment, so the view is told to
			// read them again on each change.
			this.RaiseAndSetIfChanged(ref _payment, value);
			this.RaisePropertyChanged(nameof(Fee));
			this.RaisePropertyChanged(nameof(FeeRateText));
			this.RaisePropertyChanged(nameof(Change));
			this.RaisePropertyChanged(nameof(CoinsText));
		}
	}

	public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ChangeCoinsCommand { get; }

	private async Task ChangeCoinsAsync()
	{
		var result = await NavigateDialogAsync(new SelectCoinsDialogViewModel(_info.Wallet, Payment.SpentCoins), CurrentTarget);
		// A cancelled dialog or an empty choice keeps the current payment.
		if (result.Kind != DialogResultKind.Normal || result.Result is not { Count: > 0 } coins)
		{
			return;
		}

		// The earlier choice is saved before the picked coins are set as a manual selection, so a
		// failed build leaves TransactionInfo as it was for the other steps.
		var (previous, wasManual) = (_info.AllowedCoins, _info.IsManualSelection);
		(_info.AllowedCoins, _info.IsManualSelection) = (coins, true);
		try
		{
			Payment = _info.Build();
		}
		catch (InvalidOperationException ex)
		{
			(_info.AllowedCoins, _info.IsManualSelection) = (previous, wasManual);
			await this.ShowErrorAsync(Title, ex.Message, "These coins can't pay this.");
		}
	}

	private async Task SendAsync()
	{
		if (IsPasswordNeeded)
		{
			try
			{
				// The returned key isn't kept. A wrong password surfaces as a
				// CryptographicException and stops before anything is signed.
				WalletKeys.GetMasterKey(_info.Wallet.File, Password);
			}
			catch (CryptographicException)
			{
				SetError(nameof(Password), "The password is wrong.");
				return;
			}
		}

		// IsBusy is reset in finally, so every error return also unlocks the page.
		IsBusy = true;
		try
		{
			// Device signing runs on a worker thread; other wallets are signed directly by
			// PaymentBuilder.
			var signed = _info.Wallet.File.Type == WalletType.Hardware ? await Task.Run(SignOnDevice) : PaymentBuilder.Sign(_info.Wallet, Payment);
			await Task.Run(() => _info.Wallet.Broadcast(signed, _info.Labels));
		}
		catch (HardwareWalletException ex)
		{
			await this.ShowErrorAsync(Title, ex.Message, "The hardware wallet didn't sign.");
			return;
		}
		catch (InvalidOperationException ex)
		{
			await this.ShowErrorAsync(Title, ex.Message, "The network refused the transaction.");
			return;
		}
		finally
		{
			IsBusy = false;
		}

		// Clearing the navigation history leaves the send pages behind once the payment has been
		// broadcast.
		Navigate().To(new SendSuccessViewModel(), NavigationMode.Clear);
	}

	/// <summary>
	/// A hardware wallet signs on its device, found by the wallet's fingerprint among the plugged-in ones.
	/// </summary>
	private Transaction SignOnDevice()
	{
		// The device setting is read from the config file again on each signing.
		var setting = ConfigFile.Load<PersistentConfig>(Services.Config.FilePath).HardwareWalletDevice;
		// A device matches when the string form of its fingerprint equals the one stored in the
		// wallet file.
		var device = HardwareWalletDevice.Enumerate(setting).FirstOrDefault(d => d.Fingerprint.ToString() == _info.Wallet.File.MasterFingerprint)
			?? throw new HardwareWalletException("The hardware wallet of this wallet is not connected. Plug it in, unlock it and try again.");
		var psbt = device.SignPsbt(PaymentBuilder.CreatePsbt(_info.Wallet, Payment));
		// If the PSBT can't be finalized after the device has signed, it is reported as a failure
		// to sign every input.
		if (!psbt.TryFinalize(out _))
		{
			throw new HardwareWalletException("The hardware wallet didn't sign every input of this transaction.");
		}

		return psbt.ExtractTransaction();
	}

	/// <summary>
	/// Only code in this class can create this exception, so the catch in SendAsync handles just
	/// the errors raised by SignOnDevice.
	/// </summary>
	private sealed class HardwareWalletException(string message) : Exception(message);
}
