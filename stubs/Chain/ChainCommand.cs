// Stands in for another party on the Bitcoin network: from the command line it pays coins from the local
// chain's faucet to an address and mines blocks, on the chain the program reads in the same data folder.
using System.Globalization;
using GalvaRen.Models;
using NBitcoin;

namespace GalvaRen.Stubs.Chain;

public static class ChainCommand
{
	private const string Usage = """
		Usage:
		  pay  [--datadir=PATH] [--network=NAME] [--feerate=SAT_PER_VB] <address> <amount-btc>
		  mine [--datadir=PATH] [--network=NAME] [count]
		--datadir defaults to ~/.galvaren, --network to the Network of the data folder's Config.json.
		""";

	public static int Main(string[] args) => Run(args, Console.Out, Console.Error);

	public static int Run(string[] args, TextWriter output, TextWriter error)
	{
		var options = args.Where(a => a.StartsWith("--", StringComparison.Ordinal)).ToList();
		var words = args.Except(options).ToList();
		string? Option(string name) =>
			options.Where(a => a.StartsWith($"--{name}=", StringComparison.Ordinal)).Select(a => a[(name.Length + 3)..]).LastOrDefault();

		try
		{
			var dataDir = Option("datadir") ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".galvaren");
			var configPath = Path.Combine(dataDir, "Config.json");
			// With no --network and no Config.json the network is Main, yet every network name,
			// Main included, picks only the chain file in the data folder, so no coins move on the
			// real network of that name.
			var networkName = Option("network") ?? (File.Exists(configPath) ? ConfigFile.Load<PersistentConfig>(configPath).Network : "Main");
			var network = Network.GetNetwork(networkName) ?? throw new FormatException($"Unknown network {networkName}.");
			using var chain = new LocalChain(dataDir, network);
			switch (words.FirstOrDefault())
			{
				case "pay" when words.Count == 3:
					var feeRate = Option("feerate") is { } rate ? new FeeRate(decimal.Parse(rate, CultureInfo.InvariantCulture)) : null;
					var amount = Money.Coins(decimal.Parse(words[2], CultureInfo.InvariantCulture));
					var tx = chain.Pay(BitcoinAddress.Create(words[1], network), amount, feeRate);
					output.WriteLine($"Paid {amount} BTC to {words[1]} in {tx.GetHash()}; it waits in the mempool until the next block.");
					return 0;
				case "mine" when words.Count <= 2:
					var tip = chain.Mine(words.Count == 2 ? int.Parse(words[1], CultureInfo.InvariantCulture) : 1);
					output.WriteLine($"Mined; tip height {tip}.");
					return 0;
				default:
					error.WriteLine(Usage);
					return 2;
			}
		}
		catch (Exception ex) when (ex is InvalidOperationException or FormatException or IOException or ArgumentException)
		{
			error.WriteLine(ex.Message);
			return 1;
		}
	}
}
