/*
 * Form that queues a payment: To is checked on each edit against the program's network, AmountBtc
 * is in BTC, and Next hands both to the coinjoin client and goes back, or shows why the client
 * refused. Paste fills To from the clipboard only with text that parses as an address; auto-paste
 * does so only when enabled in config and To is empty. The QR command can never run.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using Avalonia.Input.Platform;
using GalvaRen.CoinJoin;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.Helpers;
using GalvaRen.Fluent.ViewModels.Navigation;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.CoinJoinPayment;

/// <summary>
/// Queues a payment (an address of the program's network and an amount) for the next coinjoin round.
/// </summary>
public class AddCoinJoinPaymentViewModel : RoutableViewModel
{
	private string _to = "";
	private decimal? _amountBtc;
	private bool _conversionReversed;

	public AddCoinJoinPaymentViewModel(CoinJoinClient client)
	{
		Title = "Add Coinjoin Payment";
		EnableBack = true;
		EnableCancel = true;
		PasteCommand = ReactiveCommand.CreateFromTask(PasteAsync);
		AutoPasteCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			if (Services.Config.AutoPaste && To.Length == 0)
			{
				await PasteAsync();
			}
		});
		// Observable.Return(false) keeps the command disabled.
		QrCommand = ReactiveCommand.Create(() => { }, Observable.Return(false));
		NextCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			// Parsed again here because the field error only marks the field and doesn't stop
			// Next.
			if (Parse(To) is not { } address)
			{
				SetError(nameof(To), "Enter a Bitcoin address of this network.");
				return;
			}

			try
			{
				// An empty amount is sent as zero coins.
				client.AddPayment(address, Money.Coins(AmountBtc ?? 0));
				Navigate().Back();
			}
			catch (InvalidOperationException ex)
			{
				await this.ShowErrorAsync(Title, ex.Message, "The payment was not added.");
			}
		});
	}

	public string To
	{
		get => _to;
		set
		{
			this.RaiseAndSetIfChanged(ref _to, value);
			// An empty field shows no error; any other text that doesn't parse does.
			SetError(nameof(To), value.Length == 0 || Parse(value) is not null ? null : "Enter a Bitcoin address of this network.");
		}
	}

	public decimal? AmountBtc
	{
		get => _amountBtc;
		set => this.RaiseAndSetIfChanged(ref _amountBtc, value);
	}

	public decimal ExchangeRate => Services.UsdExchangeRate.Value;

	public bool ConversionReversed
	{
		get => _conversionReversed;
		set => this.RaiseAndSetIfChanged(ref _conversionReversed, value);
	}

	public bool IsQrButtonVisible => false;

	public ICommand PasteCommand { get; }

	public ICommand AutoPasteCommand { get; }

	public ICommand QrCommand { get; }

	private static BitcoinAddress? Parse(string text)
	{
		try
		{
			// Trims first; a FormatException from parsing yields null.
			return BitcoinAddress.Create(text.Trim(), Services.Network);
		}
		catch (FormatException)
		{
			return null;
		}
	}

	private async Task PasteAsync()
	{
		if (ApplicationHelper.Clipboard is { } clipboard && await clipboard.TryGetTextAsync() is { } text && Parse(text) is not null)
		{
			// Stores the trimmed text, the same text that parsed.
			To = text.Trim();
		}
	}
}
