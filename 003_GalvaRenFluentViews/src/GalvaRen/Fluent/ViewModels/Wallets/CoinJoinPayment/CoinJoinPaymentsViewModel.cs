/*
 * Lists the client's queued coinjoin payments, split into pending, in progress and completed.
 * Update rebuilds a wrapper list from client.Payments and raises change for every derived
 * property; it runs on construction, on each navigation to the page, and on the client's
 * StateChanged, moved onto the UI thread. Remove calls the client directly, so the list changes
 * only when the client raises StateChanged. Add opens the form.
 */
using System.Reactive.Concurrency;
using System.Windows.Input;
using GalvaRen.CoinJoin;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.CoinJoinPayment;

/// <summary>
/// The payments queued to be made out of the wallet's next coinjoin rounds, by state.
/// </summary>
public class CoinJoinPaymentsViewModel : RoutableViewModel
{
	private readonly CoinJoinClient _client;
	/// <summary>
	/// Replaced as a whole by Update, so every getter reads the same snapshot.
	/// </summary>
	private IReadOnlyList<CoinJoinPaymentViewModel> _payments = [];

	public CoinJoinPaymentsViewModel(CoinJoinClient client)
	{
		_client = client;
		Title = "Coinjoin Payments";
		AddPaymentCommand = ReactiveCommand.Create(() => Navigate().To(new AddCoinJoinPaymentViewModel(client)));
		RemovePaymentCommand = ReactiveCommand.Create<CoinJoinPaymentViewModel>(p => client.RemovePayment(p.Payment));
		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());
		// The event can come from a non-UI thread, so Update is scheduled on the main thread.
		client.StateChanged += (_, _) => RxApp.MainThreadScheduler.Schedule(Update);
		Update();
	}

	public ICommand AddPaymentCommand { get; }

	public ICommand RemovePaymentCommand { get; }

	public bool HasPayments => _payments.Count > 0;

	public bool HasPendingPayments => PendingPayments.Any();

	public bool HasInProgressPayments => InProgressPayments.Any();

	public bool HasCompletedPayments => CompletedPayments.Any();

	/// <summary>
	/// Filters the snapshot again on each read.
	/// </summary>
	public IEnumerable<CoinJoinPaymentViewModel> PendingPayments => _payments.Where(p => p.Payment.State == CoinJoinPaymentState.Pending).ToList();

	public IEnumerable<CoinJoinPaymentViewModel> InProgressPayments => _payments.Where(p => p.Payment.State == CoinJoinPaymentState.InProgress).ToList();

	public IEnumerable<CoinJoinPaymentViewModel> CompletedPayments => _payments.Where(p => p.Payment.State == CoinJoinPaymentState.Completed).ToList();

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		Update();
	}

	private void Update()
	{
		_payments = _client.Payments.Select(p => new CoinJoinPaymentViewModel(p)).ToList();
		foreach (var name in new[] { nameof(HasPayments), nameof(HasPendingPayments), nameof(HasInProgressPayments), nameof(HasCompletedPayments), nameof(PendingPayments), nameof(InProgressPayments), nameof(CompletedPayments) })
		{
			this.RaisePropertyChanged(name);
		}
	}
}

public class CoinJoinPaymentViewModel(GalvaRen.CoinJoin.CoinJoinPayment payment) : ViewModelBase
{
	public GalvaRen.CoinJoin.CoinJoinPayment Payment { get; } = payment;

	public string Destination => Payment.Destination.ToString();

	/// <summary>
	/// Without a plus sign and with trailing zeros trimmed.
	/// </summary>
	public string Amount => $"{Payment.Amount.ToString(false, true)} BTC";

	/// <summary>
	/// Null until the payment has a transaction.
	/// </summary>
	public string? TransactionId => Payment.TransactionId?.ToString();
}
