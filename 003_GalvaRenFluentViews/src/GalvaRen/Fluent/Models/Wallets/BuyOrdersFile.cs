using GalvaRen.Models;
using GalvaRen.Stubs.Buy;

namespace GalvaRen.Fluent.Models.Wallets;

/// <summary>
/// A wallet's orders with the concierge and their conversations, kept in Buy/&lt;wallet&gt;.json in the data folder.
/// </summary>
public class BuyOrdersFile : ConfigFile
{
	public List<OrderRecord> Orders { get; set; } = [];
}

public class OrderRecord
{
	public int Number { get; set; }

	/// <summary>
	/// The concierge's id of the order; null until the conversation starts.
	/// </summary>
	public string? ServiceId { get; set; }

	public OrderField? Field { get; set; }

	public string? Description { get; set; }

	public bool HasUnreadMessages { get; set; }

	public List<OrderMessage> Messages { get; set; } = [];
}

public record OrderMessage(string Text, bool IsFromUser, DateTimeOffset Time);
