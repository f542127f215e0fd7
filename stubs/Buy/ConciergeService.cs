// Stands in for the buy-anything concierge service: it takes an order, asks for its details by its own
// rules (what kind of order, the country and state it goes to, the delivery address, what is wanted, the
// privacy policy), makes an offer from those answers (a price in BTC and a payment address it derives from
// its own key), and marks the order paid once that address has received the price on the chain.
// Its orders are kept in <datadir>/StandIns/concierge.json.
using System.Text.Json;
using GalvaRen.Blockchain;
using NBitcoin;

namespace GalvaRen.Stubs.Buy;

/// <summary>
/// What the concierge asks for next.
/// </summary>
public enum OrderField
{
	Product,
	Country,
	State,
	DeliveryAddress,
	Request,
	PrivacyPolicy,
	Submit,
	TermsOfService,
	Payment,
	Chat,
	Finished,
}

public enum OrderStatus
{
	Open,
	Offered,
	Paid,
	Finished,
}

public record ConciergeReply(string Text, OrderField Next);

/// <summary>
/// An answer the concierge's rules refuse; the message says why.
/// </summary>
public class ConciergeRefusedException(string message) : Exception(message);

public class ConciergeOrder
{
	public string Id { get; set; } = "";

	public int Index { get; set; }

	public OrderField Field { get; set; }

	public OrderStatus Status { get; set; }

	public string? Product { get; set; }

	public string? Country { get; set; }

	public string? State { get; set; }

	public string? DeliveryAddress { get; set; }

	public string? Request { get; set; }

	public long PriceSatoshis { get; set; }

	public string? PaymentAddress { get; set; }

	public string? PaymentTxId { get; set; }
}

public sealed class ConciergeService
{
	public const int MinRequestLength = 20;
	public const string PrivacyPolicyLink = "https://concierge.example/privacy-policy";
	public const string TermsOfServiceLink = "https://concierge.example/terms-of-service";

	private static readonly object Lock = new();
	private static readonly Dictionary<string, Money> ProductFees = new()
	{
		["Concierge Request"] = Money.Coins(0.0005m),
		["Fast Travel Booking"] = Money.Coins(0.001m),
		["Gift Card"] = Money.Coins(0.0002m),
	};

	private static readonly Dictionary<string, string[]> StatesByCountry = new()
	{
		["United States"] = ["Alabama", "Alaska", "Arizona", "Arkansas", "California", "Colorado", "Connecticut", "Delaware", "District of Columbia", "Florida", "Georgia", "Hawaii", "Idaho", "Illinois", "Indiana", "Iowa", "Kansas", "Kentucky", "Louisiana", "Maine", "Maryland", "Massachusetts", "Michigan", "Minnesota", "Mississippi", "Missouri", "Montana", "Nebraska", "Nevada", "New Hampshire", "New Jersey", "New Mexico", "New York", "North Carolina", "North Dakota", "Ohio", "Oklahoma", "Oregon", "Pennsylvania", "Rhode Island", "South Carolina", "South Dakota", "Tennessee", "Texas", "Utah", "Vermont", "Virginia", "Washington", "West Virginia", "Wisconsin", "Wyoming"],
		["Canada"] = ["Alberta", "British Columbia", "Manitoba", "New Brunswick", "Newfoundland and Labrador", "Northwest Territories", "Nova Scotia", "Nunavut", "Ontario", "Prince Edward Island", "Quebec", "Saskatchewan", "Yukon"],
	};

	private static readonly string[] NearCountries = ["Austria", "Belgium", "Czechia", "Denmark", "Finland", "France", "Germany", "Hungary", "Ireland", "Italy", "Luxembourg", "Netherlands", "Norway", "Poland", "Portugal", "Spain", "Sweden", "Switzerland", "United Kingdom"];

	private static readonly string[] FarCountries = ["Argentina", "Australia", "Brazil", "Canada", "Chile", "Japan", "Mexico", "New Zealand", "Singapore", "South Korea", "United States"];

	private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };

	private readonly string _path;
	private readonly IBlockchain _chain;

	public ConciergeService(string dataDir, IBlockchain chain)
	{
		_path = Path.Combine(dataDir, "StandIns", "concierge.json");
		_chain = chain;
	}

	public IReadOnlyList<string> Products => [.. ProductFees.Keys];

	public IReadOnlyList<string> Countries => [.. NearCountries.Concat(FarCountries).Order()];

	public IReadOnlyList<string> GetStates(string country) => StatesByCountry.GetValueOrDefault(country) ?? [];

	public ConciergeOrder? GetOrder(string id) => Use(data => data.Orders.FirstOrDefault(o => o.Id == id));

	public (string Id, ConciergeReply Reply) StartOrder() => Use(data =>
	{
		var order = new ConciergeOrder { Id = Guid.NewGuid().ToString("N"), Index = data.NextIndex++ };
		data.Orders.Add(order);
		return (order.Id, new ConciergeReply("Hi! I'm your concierge. What kind of order is this?", OrderField.Product));
	});

	/// <summary>
	/// Takes the answer to the order's current question and tells the next one.
	/// </summary>
	public ConciergeReply Answer(string id, string answer) => Use(data =>
	{
		var order = Find(data, id);
		answer = answer.Trim();
		switch (order.Field)
		{
			case OrderField.Product:
				order.Product = ProductFees.Keys.FirstOrDefault(p => p.Equals(answer, StringComparison.OrdinalIgnoreCase)) ?? throw new ConciergeRefusedException($"I can take orders for {string.Join(", ", ProductFees.Keys)}.");
				return Ask(order, OrderField.Country, "Which country should it go to?");
			case OrderField.Country:
				order.Country = Countries.FirstOrDefault(c => c.Equals(answer, StringComparison.OrdinalIgnoreCase)) ?? throw new ConciergeRefusedException($"I don't deliver to {answer}.");
				return GetStates(order.Country).Count > 0
					? Ask(order, OrderField.State, $"Which state in {order.Country}?")
					: Ask(order, OrderField.DeliveryAddress, "What is the delivery address?");
			case OrderField.State:
				order.State = GetStates(order.Country!).FirstOrDefault(s => s.Equals(answer, StringComparison.OrdinalIgnoreCase)) ?? throw new ConciergeRefusedException($"{answer} is no state of {order.Country}.");
				return Ask(order, OrderField.DeliveryAddress, "What is the delivery address?");
			case OrderField.DeliveryAddress:
				if (answer.Length < 5 || !answer.Any(char.IsDigit))
				{
					throw new ConciergeRefusedException("I need a full address with street, number and town.");
				}
				order.DeliveryAddress = answer;
				return Ask(order, OrderField.Request, $"What would you like? Tell me in at least {MinRequestLength} characters.");
			case OrderField.Request:
				order.Request = answer.Length >= MinRequestLength ? answer : throw new ConciergeRefusedException($"Tell me a bit more: at least {MinRequestLength} characters.");
				return Ask(order, OrderField.PrivacyPolicy, "Please accept the privacy policy so that I can keep your details for this order.");
			case OrderField.PrivacyPolicy:
				return Ask(order, OrderField.Submit, "Thanks. Send me the request when you're ready and I'll make you an offer.");
			case OrderField.Submit:
				return MakeOffer(data, order);
			case OrderField.TermsOfService:
				return Ask(order, OrderField.Payment, $"Please pay {order.PriceSatoshis / 100_000_000m} BTC to {order.PaymentAddress}.");
			default:
				throw new ConciergeRefusedException("That question was answered already.");
		}
	});

	/// <summary>
	/// Looks for the payment on the chain: paid once the address has received the price, finished once that is confirmed.
	/// </summary>
	public ConciergeReply? CheckPayment(string id) => Use(data =>
	{
		var order = Find(data, id);
		if (order.Status is not (OrderStatus.Offered or OrderStatus.Paid) || order.PaymentAddress is null)
		{
			return null;
		}

		var script = BitcoinAddress.Create(order.PaymentAddress, _chain.Network).ScriptPubKey;
		var payments = _chain.GetTransactions([script])
			.Select(t => (t.Transaction, t.Height, Amount: t.Transaction.Outputs.Where(o => o.ScriptPubKey == script).Sum(o => o.Value.Satoshi)))
			.Where(t => t.Amount > 0)
			.ToList();
		if (payments.Sum(p => p.Amount) < order.PriceSatoshis)
		{
			return null;
		}

		if (order.Status == OrderStatus.Offered)
		{
			order.Status = OrderStatus.Paid;
			order.PaymentTxId = payments[^1].Transaction.GetHash().ToString();
			return Ask(order, OrderField.Chat, $"Payment received in {order.PaymentTxId}. I'm buying your order now; ask me here if anything comes up.");
		}

		if (payments.All(p => p.Height is not null))
		{
			order.Status = OrderStatus.Finished;
			return Ask(order, OrderField.Finished, $"Your payment is confirmed and your order is on its way to {order.DeliveryAddress}. Thank you!");
		}

		return null;
	});

	/// <summary>
	/// Answers a message about a paid order from what the order holds.
	/// </summary>
	public ConciergeReply Chat(string id, string text) => Use(data =>
	{
		var order = Find(data, id);
		var lower = text.ToLowerInvariant();
		var reply =
			lower.Contains("status") || lower.Contains("when") ? $"The order is {order.Status.ToString().ToLowerInvariant()}; it ships once your payment {order.PaymentTxId} is confirmed." :
			lower.Contains("where") || lower.Contains("address") ? $"It goes to {order.DeliveryAddress}, {(order.State is null ? "" : order.State + ", ")}{order.Country}." :
			lower.Contains("price") || lower.Contains("paid") ? $"You paid {order.PriceSatoshis / 100_000_000m} BTC to {order.PaymentAddress}." :
			$"Noted for your order of \"{order.Request}\": \"{text.Trim()}\".";
		return new ConciergeReply(reply, order.Field);
	});

	/// <summary>
	/// Starts the order's questions again; only before an offer is made.
	/// </summary>
	public ConciergeReply Reset(string id) => Use(data =>
	{
		var order = Find(data, id);
		if (order.Status != OrderStatus.Open)
		{
			throw new ConciergeRefusedException("An order with an offer can't be started again.");
		}
		var fresh = new ConciergeOrder { Id = order.Id, Index = order.Index };
		data.Orders[data.Orders.IndexOf(order)] = fresh;
		return new ConciergeReply("Let's start again. What kind of order is this?", OrderField.Product);
	});

	public void Cancel(string id) => Use(data => data.Orders.RemoveAll(o => o.Id == id && o.Status == OrderStatus.Open));

	private static ConciergeReply Ask(ConciergeOrder order, OrderField next, string text)
	{
		order.Field = next;
		return new ConciergeReply(text, next);
	}

	private static ConciergeOrder Find(ServiceData data, string id) =>
		data.Orders.FirstOrDefault(o => o.Id == id) ?? throw new ConciergeRefusedException("I don't know that order.");

	private ConciergeReply MakeOffer(ServiceData data, ConciergeOrder order)
	{
		var words = order.Request!.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
		var item = Money.Coins(0.0001m * words);
		var fee = ProductFees[order.Product!];
		var delivery = Money.Coins(NearCountries.Contains(order.Country) ? 0.00005m : 0.0002m);
		var master = ExtKey.Parse(data.MasterKey, _chain.Network);
		order.PaymentAddress = master.Derive(new KeyPath($"0/{order.Index}")).PrivateKey.PubKey.GetAddress(ScriptPubKeyType.Segwit, _chain.Network).ToString();
		order.PriceSatoshis = (item + fee + delivery).Satoshi;
		order.Status = OrderStatus.Offered;
		return Ask(order, OrderField.TermsOfService,
			$"My offer: {item.ToDecimal(MoneyUnit.BTC)} BTC for the item ({words} words of request), {fee.ToDecimal(MoneyUnit.BTC)} BTC service fee, {delivery.ToDecimal(MoneyUnit.BTC)} BTC delivery to {order.Country}: {order.PriceSatoshis / 100_000_000m} BTC in total, paid to {order.PaymentAddress}. Accept the terms of service to go on.");
	}

	private T Use<T>(Func<ServiceData, T> action)
	{
		lock (Lock)
		{
			var data = File.Exists(_path) ? JsonSerializer.Deserialize<ServiceData>(File.ReadAllText(_path)) ?? new() : new();
			if (data.MasterKey == "")
			{
				data.MasterKey = new ExtKey().GetWif(_chain.Network).ToString();
			}
			var result = action(data);
			Directory.CreateDirectory(Path.GetDirectoryName(_path)!);
			File.WriteAllText(_path, JsonSerializer.Serialize(data, Options));
			return result;
		}
	}

	private sealed class ServiceData
	{
		public string MasterKey { get; set; } = "";

		public int NextIndex { get; set; }

		public List<ConciergeOrder> Orders { get; set; } = [];
	}
}
