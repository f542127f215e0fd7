/*
 * Keeps a wallet's concierge orders: it loads them from a per-wallet JSON file in the data
 * directory's Buy folder, wraps each in an OrderViewModel, and writes them all back whenever an
 * order calls Save. A blank order is put at index 0 whenever every listed order already has a
 * service id, so a new one can be started; OnOrderStarted numbers the started order and adds the
 * next blank. While the page is shown, a five-second timer asks each order whether its payment
 * arrived, and leaving the page disposes it. PayAsync builds, signs and broadcasts the payment for
 * an accepted offer on a worker thread.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Models;
using GalvaRen.Stubs.Buy;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Buy;

/// <summary>
/// The wallet's orders with the concierge: the list, and the selected order's conversation and input.
/// </summary>
public class BuyViewModel : RoutableViewModel
{
	private readonly BuyOrdersFile _file;
	private OrderViewModel? _selectedOrder;
	private IDisposable? _paymentChecks;

	public BuyViewModel(Wallet wallet)
	{
		Wallet = wallet;
		Title = "Buy Anything";
		EnableCancel = true;
		Service = new ConciergeService(Services.DataDir, wallet.Chain);
		_file = ConfigFile.Load<BuyOrdersFile>(Path.Combine(Services.DataDir, "Buy", $"{Path.GetFileNameWithoutExtension(wallet.File.FilePath)}.json"));
		Orders = new ObservableCollection<OrderViewModel>(_file.Orders.Select(r => new OrderViewModel(this, r)));
		AddNewOrder();
		// The list can't be empty here: with no saved orders, All is true on an empty list, so
		// AddNewOrder has inserted the blank one.
		SelectedOrder = Orders[0];
	}

	public Wallet Wallet { get; }

	public ConciergeService Service { get; }

	public ObservableCollection<OrderViewModel> Orders { get; }

	public OrderViewModel? SelectedOrder
	{
		get => _selectedOrder;
		set
		{
			this.RaiseAndSetIfChanged(ref _selectedOrder, value);
			// Selecting an order clears its unread mark, which saves the file.
			value?.MarkRead();
		}
	}

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		// The ??= keeps a second navigation to the page from starting a second timer.
		_paymentChecks ??= Observable.Interval(TimeSpan.FromSeconds(5)).ObserveOn(RxApp.MainThreadScheduler)
			.Subscribe(async _ =>
			{
				// A snapshot, because each check awaits and Remove can change Orders meanwhile.
				foreach (var order in Orders.ToList())
				{
					await order.CheckPaymentAsync();
				}
			});
	}

	public override void OnNavigatedFrom(bool isInHistory)
	{
		base.OnNavigatedFrom(isInHistory);
		_paymentChecks?.Dispose();
		_paymentChecks = null;
	}

	public void Save()
	{
		_file.Orders = [.. Orders.Select(o => o.Record)];
		_file.Save();
	}

	internal void OnOrderStarted(OrderViewModel order)
	{
		// One above the highest number in the list, e.g. orders 1 and 2 make the started one 3.
		order.Record.Number = Orders.Max(o => o.Record.Number) + 1;
		AddNewOrder();
	}

	internal void Remove(OrderViewModel order)
	{
		if (order.Record.ServiceId is { } id)
		{
			Service.Cancel(id);
		}
		Orders.Remove(order);
		if (SelectedOrder is null || SelectedOrder == order)
		{
			// Falls back to the first order when the selected one was removed.
			SelectedOrder = Orders[0];
		}
		Save();
	}

	/// <summary>
	/// Pays amount to address from the wallet's coins, with the change back to a new internal address of the wallet.
	/// </summary>
	internal Task PayAsync(BitcoinAddress address, Money amount, string label) => Task.Run(() =>
	{
		if (Wallet.IsWatchOnly)
		{
			throw new InvalidOperationException("A watch-only wallet can't pay.");
		}

		// The estimate with the lowest confirmation target, or a fixed rate of 2 when there are no
		// estimates.
		var feeRate = Services.FeeRateProvider.GetFeeEstimates().OrderBy(e => e.Key).Select(e => e.Value).FirstOrDefault() ?? new FeeRate(2m);
		var change = Wallet.GetAddress(Wallet.GetNextKey(Wallet.File.PreferredScriptType, isInternal: true));
		var builder = Wallet.CreateTransactionBuilder(Wallet.Coins)
			.Send(address, amount)
			.SetChange(change)
			.SendEstimatedFees(feeRate);
		Wallet.Broadcast(builder.BuildTransaction(sign: true), [label]);
	});

	private void AddNewOrder()
	{
		if (Orders.All(o => o.Record.ServiceId is not null))
		{
			Orders.Insert(0, new OrderViewModel(this, new OrderRecord()));
		}
	}
}
