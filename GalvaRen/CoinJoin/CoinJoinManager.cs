using GalvaRen.Models;
using GalvaRen.Wallets;

namespace GalvaRen.CoinJoin;

/// <summary>
/// The coinjoin clients of the opened wallets, one each, and the coordinator they join.
/// </summary>
public class CoinJoinManager(ICoordinator coordinator, Func<PersistentConfig> config)
{
	private readonly Dictionary<Wallet, CoinJoinClient> _clients = [];

	public ICoordinator Coordinator { get; } = coordinator;

	/// <summary>
	/// How long a wallet that coinjoins by itself waits after opening before it starts.
	/// </summary>
	public TimeSpan AutoStartDelay { get; set; } = TimeSpan.FromMinutes(3);

	public bool IsAnyActive
	{
		get
		{
			lock (_clients)
			{
				return _clients.Values.Any(c => c.IsActive);
			}
		}
	}

	public IReadOnlyList<CoinJoinClient> Clients
	{
		get
		{
			lock (_clients)
			{
				return _clients.Values.ToList();
			}
		}
	}

	/// <summary>
	/// Raised (on a background thread) when any client's state changes.
	/// </summary>
	public event EventHandler? StateChanged;

	public CoinJoinClient GetClient(Wallet wallet)
	{
		lock (_clients)
		{
			if (!_clients.TryGetValue(wallet, out var client))
			{
				client = _clients[wallet] = new CoinJoinClient(wallet, Coordinator, config);
				client.StateChanged += (_, _) => StateChanged?.Invoke(this, EventArgs.Empty);
			}

			return client;
		}
	}
}
