/*
 * The input steps of the concierge conversation, one per question. Each sets its watermark and
 * button caption, the Answer text that becomes both the user's message and the concierge's input,
 * and may override Validate, whose non-null message stops the send. Steps without input (start,
 * submit, pay, finished) have fixed answers; free-text steps trim the typed value; list steps
 * answer with the first picked item.
 */
using System.Collections.ObjectModel;
using GalvaRen.Fluent.ViewModels.HelpAndSupport;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Buy.Workflows;

public class StartConversationStep() : WorkflowStep("Press Start to talk to the concierge.", "Start")
{
	/// <summary>
	/// Empty, so no user message is shown for it.
	/// </summary>
	public override string Answer => "";
}

public class WelcomeStep(IReadOnlyList<string> products) : WorkflowStep("", "Next")
{
	private string? _product;

	public IReadOnlyList<string> Products { get; } = products;

	public string? Product
	{
		get => _product;
		set => this.RaiseAndSetIfChanged(ref _product, value);
	}

	/// <summary>
	/// Empty until a product is chosen; Validate stops that case first.
	/// </summary>
	public override string Answer => Product ?? "";

	protected override string? Validate() => Product is null ? "Choose what kind of order this is." : null;
}

public class CountryStep(IReadOnlyList<string> countries) : WorkflowStep("Type the country and pick it", "Next")
{
	public IReadOnlyList<string> Countries { get; } = countries;

	public ObservableCollection<string> SelectedCountries { get; } = [];

	/// <summary>
	/// Only the first picked country is sent, even if several are picked.
	/// </summary>
	public override string Answer => SelectedCountries.FirstOrDefault() ?? "";

	protected override string? Validate() => SelectedCountries.Count == 0 ? "Pick a country from the list." : null;
}

public class StateStep(IReadOnlyList<string> states) : WorkflowStep("Type the state and pick it", "Next")
{
	public IReadOnlyList<string> States { get; } = states;

	public ObservableCollection<string> SelectedStates { get; } = [];

	public override string Answer => SelectedStates.FirstOrDefault() ?? "";

	protected override string? Validate() => SelectedStates.Count == 0 ? "Pick a state from the list." : null;
}

public class TextInputStep(string watermark) : WorkflowStep<string>(watermark)
{
	public override string Answer => Value?.Trim() ?? "";

	protected override string? Validate() => Answer == "" ? "Write your answer first." : null;
}

public class RequestedItemStep : WorkflowStep<string>
{
	public RequestedItemStep(int minCharLimit) : base("Describe what you want")
	{
		MinCharLimit = minCharLimit;
		// IsInputLengthValid is computed, so each change of Value raises it for the view.
		this.WhenAnyValue(x => x.Value).Subscribe(_ => this.RaisePropertyChanged(nameof(IsInputLengthValid)));
	}

	public int MinCharLimit { get; }

	/// <summary>
	/// Counts after trimming, e.g. with a limit of 10, "  abc  " counts 3 and fails.
	/// </summary>
	public bool IsInputLengthValid => Answer.Length >= MinCharLimit;

	public override string Answer => Value?.Trim() ?? "";

	protected override string? Validate() => IsInputLengthValid ? null : $"Describe what you want in at least {MinCharLimit} characters.";
}

public class PrivacyPolicyStep(LinkViewModel privacyPolicyLink) : WorkflowStep<bool>("", "Next")
{
	public LinkViewModel PrivacyPolicyLink { get; } = privacyPolicyLink;

	/// <summary>
	/// A fixed sentence; Value is the checkbox that Validate requires.
	/// </summary>
	public override string Answer => "I accept the privacy policy.";

	protected override string? Validate() => Value ? null : "Accept the privacy policy to go on.";
}

public class SaveConversationStep() : WorkflowStep("Send the request to the concierge for an offer.", "Send request")
{
	public override string Answer => "Please make me an offer.";
}

public class ConfirmTosStep(LinkViewModel link) : WorkflowStep<bool>("", "Next")
{
	public LinkViewModel Link { get; } = link;

	public override string Answer => "I accept the terms of service.";

	protected override string? Validate() => Value ? null : "Accept the terms of service to go on.";
}

/// <summary>
/// The price is shown in BTC, e.g. 150000 satoshis as 0.0015.
/// </summary>
public class AcceptOfferStep(Money price) : WorkflowStep($"Pay {price.ToDecimal(MoneyUnit.BTC)} BTC from this wallet to accept the offer.", "Pay")
{
	public Money Price { get; } = price;

	public override string Answer => $"I'm paying {Price.ToDecimal(MoneyUnit.BTC)} BTC.";
}

public class SupportChatStep() : WorkflowStep<string>("Ask the concierge about your order")
{
	public override string Answer => Value?.Trim() ?? "";

	protected override string? Validate() => Answer == "" ? "Write a message first." : null;
}

public class OrderFinishedMessage() : WorkflowStep("This order is finished.", "Done")
{
	/// <summary>
	/// SendAsync ignores this step, so pressing Done changes nothing.
	/// </summary>
	public override string Answer => "";
}
