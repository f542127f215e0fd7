/*
 * Collects the destination, amount and recipient labels of a new payment into a TransactionInfo
 * created here and passed to the later pages. The BTC and USD amount fields convert into each
 * other at the current exchange rate, and editing a field clears its error. Next checks the
 * address and the amount against what the allowed coins can spend, and writes errors instead of
 * moving on. When both are valid, it opens the fee page. The coin picker narrows AllowedCoins and
 * marks the selection as manual.
 */
using System.Globalization;
using System.Reactive.Linq;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Send;

/// <summary>
/// Where the payment starts: the destination, the amount in BTC or USD, and a label for who receives it.
/// </summary>
public class SendViewModel : RoutableViewModel
{
	private readonly TransactionInfo _info;
	private string _to = "";
	private string _amountBtc = "";
	private string _amountUsd = "";
	private string _label = "";
	private string _selectedCoinsText = "";
	private bool _converting;

	public SendViewModel(IWalletModel model)
	{
		_info = new TransactionInfo(model);
		Title = "Send";
		Caption = "Enter the address to pay, the amount and who receives it";
		EnableCancel = true;
		// Skip(1) drops the value WhenAnyValue emits on subscribe, so only real edits clear the
		// error.
		this.WhenAnyValue(x => x.To).Skip(1).Subscribe(_ => SetError(nameof(To), null));
		this.WhenAnyValue(x => x.AmountBtc).Skip(1).Subscribe(btc =>
		{
			SetError(nameof(AmountBtc), null);
			// For example, 0.01 BTC at a rate of 60000 gives 600.00, and text that doesn't parse
			// empties the USD field. Convert stops the USD change from writing back into the BTC
			// field.
			Convert(() => AmountUsd = TryParse(btc) is { } value ? (value * Services.UsdExchangeRate.Value).ToString("0.00", CultureInfo.InvariantCulture) : "");
		});
		// Rounds to 8 decimals, the smallest BTC unit: 600 USD at 60000 gives 0.01. A rate of zero
		// or less empties the BTC field instead of dividing.
		this.WhenAnyValue(x => x.AmountUsd).Skip(1).Subscribe(usd =>
			Convert(() => AmountBtc = TryParse(usd) is { } value && Services.UsdExchangeRate.Value > 0 ? Math.Round(value / Services.UsdExchangeRate.Value, 8).ToString(CultureInfo.InvariantCulture) : ""));
		NextCommand = ReactiveCommand.Create(Next);
		ManualControlCommand = ReactiveCommand.CreateFromTask(ChooseCoinsAsync);
	}

	public string To
	{
		get => _to;
		set => this.RaiseAndSetIfChanged(ref _to, value);
	}

	public string AmountBtc
	{
		get => _amountBtc;
		set => this.RaiseAndSetIfChanged(ref _amountBtc, value);
	}

	public string AmountUsd
	{
		get => _amountUsd;
		set => this.RaiseAndSetIfChanged(ref _amountUsd, value);
	}

	public string Label
	{
		get => _label;
		set => this.RaiseAndSetIfChanged(ref _label, value);
	}

	public string SelectedCoinsText
	{
		get => _selectedCoinsText;
		private set => this.RaiseAndSetIfChanged(ref _selectedCoinsText, value);
	}

	public IObservable<Amount> Balance => _info.Model.Balances;

	public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> ManualControlCommand { get; }

	/// <summary>
	/// Total of the coins the payment may use: the hand-picked ones when set, otherwise every
	/// wallet coin.
	/// </summary>
	private Money Spendable => (_info.AllowedCoins ?? _info.Wallet.Coins).Select(c => c.Amount).Sum();

	private void Next()
	{
		BitcoinAddress? destination = null;
		try
		{
			destination = PaymentBuilder.ParseAddress(To, _info.Wallet.Network);
		}
		catch (FormatException ex)
		{
			SetError(nameof(To), ex.Message);
		}

		// Only amounts above zero and at most 21 million become Money, rounded to 8 decimals.
		// Anything else, negatives included, is null and gets the error below.
		var amount = TryParse(AmountBtc) is { } btc and > 0 and <= 21_000_000 ? Money.Coins(Math.Round(btc, 8)) : null;
		if (amount is null)
		{
			SetError(nameof(AmountBtc), "Enter an amount of more than zero.");
		}
		else if (amount > Spendable)
		{
			SetError(nameof(AmountBtc), $"The amount is more than the {Spendable.ToDecimal(MoneyUnit.BTC)} BTC you can spend.");
		}

		// Both checks run before this return, so address and amount errors show together.
		// HasErrors also stops on errors still standing from earlier.
		if (HasErrors || destination is null || amount is null)
		{
			return;
		}

		_info.Destination = destination;
		_info.Amount = amount;
		// Comma-separated labels are trimmed, and empty entries are dropped; for example "a, ,b"
		// gives the two labels a and b.
		_info.Labels = Label.Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		Navigate().To(new SendFeeViewModel(_info));
	}

	private async Task ChooseCoinsAsync()
	{
		var result = await NavigateDialogAsync(new ManualControlDialogViewModel(_info.Wallet, _info.AllowedCoins), CurrentTarget);
		// A cancelled dialog or an empty choice leaves the earlier coins and the manual flag as
		// they were.
		if (result.Kind == DialogResultKind.Normal && result.Result is { Count: > 0 } coins)
		{
			_info.AllowedCoins = coins;
			_info.IsManualSelection = true;
			// The spendable total has changed, so any earlier amount error no longer applies.
			SetError(nameof(AmountBtc), null);
			SelectedCoinsText = $"{coins.Count} coin(s) chosen: {coins.Select(c => c.Amount).Sum().ToDecimal(MoneyUnit.BTC)} BTC";
		}
	}

	/// <summary>
	/// Re-entrancy guard: while one field's change writes the other, the other field's subscription
	/// finds _converting set and returns, so the pair doesn't loop.
	/// </summary>
	private void Convert(Action action)
	{
		if (_converting)
		{
			return;
		}

		_converting = true;
		action();
		_converting = false;
	}

	/// <summary>
	/// Uses invariant culture and allows thousands separators, a sign and surrounding spaces. Text
	/// that can't be parsed gives null.
	/// </summary>
	private static decimal? TryParse(string text) =>
		decimal.TryParse(text.Trim(), NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : null;
}
