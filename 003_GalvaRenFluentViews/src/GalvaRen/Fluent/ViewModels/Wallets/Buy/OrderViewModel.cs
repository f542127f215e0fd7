/*
 * Runs one concierge order as a chat: the record's Field picks the current input step, the step's
 * send comes to SendAsync, and each concierge reply adds messages, moves Field to the reply's next
 * question and rebuilds the step. Service calls run on worker threads through Task.Run, and each
 * reply saves the whole order list through BuyViewModel. The unread state is kept both in the
 * record, which is saved, and in a subject the list watches; a reply to an order that isn't
 * selected sets it.
 */
using System.Collections.ObjectModel;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Windows.Input;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.HelpAndSupport;
using GalvaRen.Fluent.ViewModels.Wallets.Buy.Workflows;
using GalvaRen.Stubs.Buy;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Buy;

/// <summary>
/// One order: its conversation with the concierge and the step that takes the next answer.
/// </summary>
public class OrderViewModel : ViewModelBase
{
	private readonly BuyViewModel _buy;
	private readonly BehaviorSubject<bool> _hasUnreadMessages;
	private bool _isBusy;
	private bool _isCompleted;

	public OrderViewModel(BuyViewModel buy, OrderRecord record)
	{
		_buy = buy;
		Record = record;
		_hasUnreadMessages = new BehaviorSubject<bool>(record.HasUnreadMessages);
		Messages = new ObservableCollection<OrderMessage>(record.Messages);
		Workflow = new OrderWorkflow(CreateStep());
		// Read from the concierge's status when the order is loaded; later only a payment reply
		// sets it.
		IsCompleted = GetServiceOrder()?.Status is OrderStatus.Paid or OrderStatus.Finished;

		var field = this.WhenAnyValue(x => x.Workflow.CurrentStep).Select(_ => Record.Field);
		// Compares by the enum's numeric order: reset is offered after Product and up to Submit,
		// not once the terms, payment or chat are reached.
		CanReset = field.Select(f => f is > OrderField.Product and <= OrderField.Submit);
		// Only a started order (non-null Field) can be removed, and not while a send is running.
		CanRemove = field.CombineLatest(this.WhenAnyValue(x => x.IsBusy), (f, busy) => f is not null && !busy);
		RemoveOrderCommand = ReactiveCommand.Create(() => _buy.Remove(this));
		ResetOrderCommand = ReactiveCommand.CreateFromTask(ResetAsync);
	}

	public OrderRecord Record { get; }

	public string Title => Record.ServiceId is null ? "New order" : $"Order {Record.Number}";

	public string? Description => Record.Description;

	public ObservableCollection<OrderMessage> Messages { get; }

	public OrderWorkflow Workflow { get; }

	public bool IsBusy
	{
		get => _isBusy;
		private set => this.RaiseAndSetIfChanged(ref _isBusy, value);
	}

	/// <summary>
	/// Whether the concierge has the order paid.
	/// </summary>
	public bool IsCompleted
	{
		get => _isCompleted;
		private set => this.RaiseAndSetIfChanged(ref _isCompleted, value);
	}

	public bool IsReadOnly => Workflow.IsCompleted;

	public IObservable<bool> HasUnreadMessages => _hasUnreadMessages;

	public IObservable<bool> CanRemove { get; }

	public IObservable<bool> CanReset { get; }

	public ICommand RemoveOrderCommand { get; }

	public ICommand ResetOrderCommand { get; }

	public void MarkRead()
	{
		Record.HasUnreadMessages = false;
		_hasUnreadMessages.OnNext(false);
		_buy.Save();
	}

	/// <summary>
	/// Asks the concierge whether the payment arrived, and moves on when it did.
	/// </summary>
	public async Task CheckPaymentAsync()
	{
		// Only started orders waiting on payment or in chat ask; a non-null reply means the
		// payment arrived.
		if (Record.ServiceId is { } id && Record.Field is OrderField.Payment or OrderField.Chat
			&& await Task.Run(() => _buy.Service.CheckPayment(id)) is { } reply)
		{
			IsCompleted = true;
			// With no user text, the step is rebuilt only if the reply moves to another field.
			Reply(reply, fromUser: null);
		}
	}

	private ConciergeOrder? GetServiceOrder() => Record.ServiceId is { } id ? _buy.Service.GetOrder(id) : null;

	private WorkflowStep CreateStep()
	{
		var service = _buy.Service;
		// The State step lists the states of the order's country, or of an empty country when the
		// order isn't found; the Payment step shows zero when there is no price.
		WorkflowStep step = Record.Field switch
		{
			null => new StartConversationStep(),
			OrderField.Product => new WelcomeStep(service.Products),
			OrderField.Country => new CountryStep(service.Countries),
			OrderField.State => new StateStep(service.GetStates(GetServiceOrder()?.Country ?? "")),
			OrderField.DeliveryAddress => new TextInputStep("Street, number, postcode and town"),
			OrderField.Request => new RequestedItemStep(ConciergeService.MinRequestLength),
			OrderField.PrivacyPolicy => new PrivacyPolicyStep(new LinkViewModel(ConciergeService.PrivacyPolicyLink, "privacy policy")),
			OrderField.Submit => new SaveConversationStep(),
			OrderField.TermsOfService => new ConfirmTosStep(new LinkViewModel(ConciergeService.TermsOfServiceLink, "terms of service")),
			OrderField.Payment => new AcceptOfferStep(Money.Satoshis(GetServiceOrder()?.PriceSatoshis ?? 0)),
			OrderField.Chat => new SupportChatStep(),
			_ => new OrderFinishedMessage(),
		};
		// Every step reports back here, so all sends share the busy flag and reply handling.
		step.OnSend = SendAsync;
		return step;
	}

	private async Task SendAsync(WorkflowStep step)
	{
		IsBusy = true;
		try
		{
			var service = _buy.Service;
			var answer = step.Answer;
			switch (step)
			{
				case StartConversationStep:
					var (id, greeting) = await Task.Run(service.StartOrder);
					// The id must be set before OnOrderStarted: AddNewOrder adds a new blank only
					// when every order has an id.
					Record.ServiceId = id;
					_buy.OnOrderStarted(this);
					this.RaisePropertyChanged(nameof(Title));
					Reply(greeting, fromUser: null);
					break;
				case OrderFinishedMessage:
					break;
				case AcceptOfferStep offer:
					// PayAsync throws InvalidOperationException for a watch-only wallet; the
					// step's send turns that into its error message.
					var order = GetServiceOrder()!;
					await _buy.PayAsync(BitcoinAddress.Create(order.PaymentAddress!, _buy.Wallet.Network), offer.Price, $"Concierge order {Record.Number}");
					// The user's message is added only after the broadcast; checking at once shows
					// the result without waiting for the timer.
					AddMessage(answer, true);
					await CheckPaymentAsync();
					break;
				case SupportChatStep:
					Reply(await Task.Run(() => service.Chat(Record.ServiceId!, answer)), answer);
					break;
				default:
					Reply(await Task.Run(() => service.Answer(Record.ServiceId!, answer)), answer);
					// The request text becomes the order's description in the list.
					if (step is RequestedItemStep)
					{
						Record.Description = answer;
						this.RaisePropertyChanged(nameof(Description));
					}
					break;
			}
		}
		finally
		{
			IsBusy = false;
		}
	}

	private async Task ResetAsync()
	{
		// Clears both the visible and the stored messages, then shows the concierge's first
		// question again.
		var reply = await Task.Run(() => _buy.Service.Reset(Record.ServiceId!));
		Messages.Clear();
		Record.Messages.Clear();
		Record.Description = null;
		this.RaisePropertyChanged(nameof(Description));
		Reply(reply, fromUser: null);
	}

	private void Reply(ConciergeReply reply, string? fromUser)
	{
		if (!string.IsNullOrEmpty(fromUser))
		{
			AddMessage(fromUser, true);
		}
		AddMessage(reply.Text, false);
		// Only an order that isn't on screen gets the unread mark.
		if (_buy.SelectedOrder != this)
		{
			Record.HasUnreadMessages = true;
			_hasUnreadMessages.OnNext(true);
		}
		// A user answer always rebuilds the step, even when the concierge asks the same field
		// again, e.g. a too-short request re-asked as Request gets a fresh empty input.
		if (reply.Next != Record.Field || !string.IsNullOrEmpty(fromUser))
		{
			Record.Field = reply.Next;
			Workflow.CurrentStep = CreateStep();
			this.RaisePropertyChanged(nameof(IsReadOnly));
		}
		// Saved after every reply, so the file holds the conversation as shown.
		_buy.Save();
	}

	private void AddMessage(string text, bool isFromUser)
	{
		// Added to both the record and the visible list so the two stay the same.
		var message = new OrderMessage(text, isFromUser, DateTimeOffset.Now);
		Record.Messages.Add(message);
		Messages.Add(message);
	}
}
