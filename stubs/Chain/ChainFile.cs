// Stands in for the Bitcoin network's block and mempool storage: the local chain as readable JSON in
// <datadir>/Chain/<network>/chain.json, shared by the program and the chain command under a file lock.
using System.Text.Json;
using System.Text.Json.Serialization;
using NBitcoin;

namespace GalvaRen.Stubs.Chain;

public sealed class ChainData
{
	public string Network { get; set; } = "";

	/// <summary>
	/// The other party's key (WIF): coinbases pay it, the pay command spends from it.
	/// </summary>
	public string FaucetKey { get; set; } = "";

	public string FaucetAddress { get; set; } = "";

	public List<ChainBlock> Blocks { get; set; } = [];

	public List<ChainEntry> Mempool { get; set; } = [];
}

public sealed class ChainBlock
{
	public int Height { get; set; }

	public DateTimeOffset Time { get; set; }

	public List<ChainEntry> Transactions { get; set; } = [];
}

public sealed class ChainEntry
{
	private Transaction? _transaction;

	public string TxId { get; set; } = "";

	public DateTimeOffset FirstSeen { get; set; }

	public string Hex { get; set; } = "";

	[JsonIgnore]
	public Network Network { get; set; } = NBitcoin.Network.Main;

	[JsonIgnore]
	public Transaction Transaction => _transaction ??= Transaction.Parse(Hex, Network);

	public static ChainEntry From(Transaction transaction, DateTimeOffset firstSeen, Network network) => new()
	{
		TxId = transaction.GetHash().ToString(),
		FirstSeen = firstSeen,
		Hex = transaction.ToHex(),
		Network = network,
		_transaction = transaction,
	};
}

/// <summary>
/// The chain file with its lock: <see cref="Use{T}"/> runs under an exclusive lock between processes
/// and re-reads the file when another process changed it.
/// </summary>
internal sealed class ChainFile(string path, Network network)
{
	private static readonly JsonSerializerOptions Options = new() { WriteIndented = true };
	private static readonly TimeSpan LockTimeout = TimeSpan.FromSeconds(15);

	private readonly object _gate = new();
	private (DateTime, long) _stamp;

	public ChainData? Data { get; private set; }

	/// <summary>
	/// Rises with every read or write of the file.
	/// </summary>
	public int Version { get; private set; }

	public string Path { get; } = path;

	public T Use<T>(Func<ChainData?, T> action)
	{
		lock (_gate)
		{
			using var fileLock = AcquireLock();
			if (Data is null || Stamp() != _stamp)
			{
				Data = File.Exists(Path) ? Read() : null;
				_stamp = Stamp();
				Version++;
			}
			try
			{
				return action(Data);
			}
			catch
			{
				Data = null;
				throw;
			}
		}
	}

	/// <summary>
	/// Writes the data; only inside <see cref="Use{T}"/>.
	/// </summary>
	public void Save(ChainData data)
	{
		var temp = Path + ".tmp";
		File.WriteAllText(temp, JsonSerializer.Serialize(data, Options));
		File.Move(temp, Path, overwrite: true);
		Data = data;
		_stamp = Stamp();
		Version++;
	}

	private ChainData Read()
	{
		var data = JsonSerializer.Deserialize<ChainData>(File.ReadAllText(Path), Options)
			?? throw new InvalidOperationException($"{Path} holds no chain.");
		foreach (var entry in data.Blocks.SelectMany(b => b.Transactions).Concat(data.Mempool))
		{
			entry.Network = network;
		}
		return data;
	}

	private (DateTime, long) Stamp()
	{
		var info = new FileInfo(Path);
		return info.Exists ? (info.LastWriteTimeUtc, info.Length) : default;
	}

	private FileStream AcquireLock()
	{
		Directory.CreateDirectory(System.IO.Path.GetDirectoryName(Path)!);
		var deadline = DateTime.UtcNow + LockTimeout;
		while (true)
		{
			try
			{
				return new FileStream(Path + ".lock", FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
			}
			catch (IOException) when (DateTime.UtcNow < deadline)
			{
				Thread.Sleep(25);
			}
		}
	}
}
