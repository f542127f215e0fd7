namespace GalvaRen.Wallets;

/// <summary>
/// Lists, loads and adds the wallet files in the data folder's Wallets directory.
/// </summary>
public class WalletManager(string dataDir)
{
	public const int MaxNameLength = 100;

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

	/// <summary>
	/// Why the name can't be given to a wallet (currently named currentName, if any), or null when it can.
	/// </summary>
	public string? ValidateName(string name, string? currentName = null) =>
		string.IsNullOrWhiteSpace(name) ? "The name is required."
		: name.Trim().Length > MaxNameLength ? $"The name can be at most {MaxNameLength} characters."
		: name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 ? "The name contains a character that can't be used."
		: Exists(name) && !string.Equals(name.Trim(), currentName, StringComparison.OrdinalIgnoreCase) ? "A wallet with this name already exists."
		: null;

	/// <summary>
	/// Gives the wallet a new name and moves its file to match; throws InvalidOperationException when the name can't be had.
	/// </summary>
	public void Rename(WalletFile wallet, string newName)
	{
		if (ValidateName(newName, wallet.Name) is { } error)
		{
			throw new InvalidOperationException(error);
		}

		var oldPath = GetPath(wallet.Name);
		var newPath = GetPath(newName.Trim());
		if (oldPath != newPath && File.Exists(oldPath))
		{
			File.Move(oldPath, newPath);
		}

		wallet.Name = newName.Trim();
		wallet.SaveAs(newPath);
	}

	private string GetPath(string name) => Path.Combine(WalletsDir, $"{name}.json");
}
