/*
 * Builds wallet files from a master key and gets the master key back from a password. Create
 * derives the account public keys through CreateWatchOnly, then stores the master key's bytes
 * encrypted. Encrypt and Decrypt share one layout: base64 of salt, nonce, tag and ciphertext. The
 * AES-GCM key comes from the password and salt by PBKDF2.
 */
using System.Security.Cryptography;
using NBitcoin;

namespace GalvaRen.Wallets;

/// <summary>
/// Builds a wallet file from a master key and reads the master key back with the password.
/// </summary>
public static class WalletKeys
{
	private const int SaltSize = 16;
	private const int NonceSize = 12;
	private const int TagSize = 16;
	private const int Iterations = 100_000;

	/// <summary>
	/// A network other than Main gets coin type 1, so on such a network a Taproot account is
	/// 86'/1'/0'. Any script type other than SegWit takes purpose 86.
	/// </summary>
	public static KeyPath AccountKeyPath(ScriptType scriptType, Network network) =>
		new($"{(scriptType == ScriptType.SegWit ? 84 : 86)}'/{(network == Network.Main ? 0 : 1)}'/0'");

	public static WalletFile Create(string name, ExtKey masterKey, string password, Network network)
	{
		// Neutering keeps private keys out of AccountKeys. The fingerprint comes from the master
		// public key, which Wallet.IsRecoveredBy compares against.
		var wallet = CreateWatchOnly(name, masterKey.GetPublicKey().GetHDFingerPrint(), path => masterKey.Derive(path).Neuter(), network);
		wallet.EncryptedMasterKey = Encrypt(masterKey.ToBytes(), password);
		return wallet;
	}

	/// <summary>
	/// A wallet without the master key, from the account keys of the key with the given fingerprint.
	/// </summary>
	public static WalletFile CreateWatchOnly(string name, HDFingerprint fingerprint, Func<KeyPath, ExtPubKey> getAccountKey, Network network)
	{
		var wallet = new WalletFile
		{
			Name = name,
			Network = network.ToString(),
			MasterFingerprint = fingerprint.ToString(),
		};
		// One account is added for each ScriptType value.
		foreach (var scriptType in Enum.GetValues<ScriptType>())
		{
			var path = AccountKeyPath(scriptType, network);
			wallet.AccountKeys.Add(new AccountKey(scriptType, path.ToString(), getAccountKey(path).ToString(network)));
		}

		return wallet;
	}

	/// <summary>
	/// Throws CryptographicException when the password is wrong.
	/// </summary>
	public static ExtKey GetMasterKey(WalletFile wallet, string password) =>
		ExtKey.CreateFromBytes(Decrypt(wallet.EncryptedMasterKey ?? throw new InvalidOperationException("The wallet holds no private key."), password));

	private static string Encrypt(byte[] secret, string password)
	{
		var salt = RandomNumberGenerator.GetBytes(SaltSize);
		var nonce = RandomNumberGenerator.GetBytes(NonceSize);
		var cipher = new byte[secret.Length];
		var tag = new byte[TagSize];
		using var aes = new AesGcm(DeriveKey(password, salt), TagSize);
		aes.Encrypt(nonce, secret, cipher, tag);
		// The order must match the slices in Decrypt. The first 44 bytes are 16 of salt, 12 of
		// nonce and 16 of tag; the ciphertext after them is as long as the secret.
		return Convert.ToBase64String([.. salt, .. nonce, .. tag, .. cipher]);
	}

	private static byte[] Decrypt(string encrypted, string password)
	{
		var data = Convert.FromBase64String(encrypted);
		var salt = data[..SaltSize];
		var nonce = data[SaltSize..(SaltSize + NonceSize)];
		var tag = data[(SaltSize + NonceSize)..(SaltSize + NonceSize + TagSize)];
		var cipher = data[(SaltSize + NonceSize + TagSize)..];
		var secret = new byte[cipher.Length];
		using var aes = new AesGcm(DeriveKey(password, salt), TagSize);
		// With a wrong password the tag check fails and AesGcm throws a CryptographicException.
		aes.Decrypt(nonce, cipher, tag, secret);
		return secret;
	}

	/// <summary>
	/// 32 bytes give an AES-256 key.
	/// </summary>
	private static byte[] DeriveKey(string password, byte[] salt) =>
		Rfc2898DeriveBytes.Pbkdf2(password, salt, Iterations, HashAlgorithmName.SHA256, 32);
}
