namespace GalvaRen.Wallets;

/// <summary>
/// Lists, loads and adds the wallet files in the data folder's Wallets directory.
/// </summary>
public class WalletManager(string dataDir)
{
	public string WalletsDir { get; } = Path.Combine(dataDir, "Wallets");

	public event EventHandler<WalletFile>? WalletAdded;

	public IEnumerable<string> GetWalletNames() =>
		Directory.Exists(WalletsDir) ? Directory.GetFiles(WalletsDir, "*.json").Select(f => Path.GetFileNameWithoutExtension(f)).Order() : [];

	public bool Exists(string name) => GetWalletNames().Contains(name.Trim(), StringComparer.OrdinalIgnoreCase);

	public WalletFile Load(string name) => WalletFile.Load<WalletFile>(GetPath(name));

	public void Add(WalletFile wallet)
	{
		if (Exists(wallet.Name))
		{
			throw new InvalidOperationException($"A wallet named {wallet.Name} already exists.");
		}

		wallet.SaveAs(GetPath(wallet.Name));
		WalletAdded?.Invoke(this, wallet);
	}

	private string GetPath(string name) => Path.Combine(WalletsDir, $"{name}.json");
}
