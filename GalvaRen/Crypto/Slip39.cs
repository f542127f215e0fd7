/*
 * Splits a master secret into mnemonic shares and combines shares back into it. Generate encrypts
 * the secret with the passphrase through a four-round Feistel cipher in Crypt. SplitSecret then
 * spreads the result over shares by polynomial interpolation in the 256-element field, using the
 * Exp and Log tables that the static constructor builds once. Combine parses the shares, checks
 * that they agree, recovers each group's secret and then the encrypted master secret, and decrypts
 * it. RecoverSecret checks a 4-byte digest stored at its own point and throws when it doesn't
 * match.
 */
using System.Security.Cryptography;
using System.Text;

namespace GalvaRen.Crypto;

/// <summary>
/// SLIP-0039: Shamir's secret-sharing of a master secret as mnemonic shares.
/// </summary>
public static class Slip39
{
	/// <summary>
	/// Share x-coordinates reserved for the secret and its digest; real shares use 0 up to 15, so
	/// they never collide with these.
	/// </summary>
	private const int SecretIndex = 255;
	private const int DigestIndex = 254;
	private const int DigestLength = 4;
	private const int MaxShareCount = 16;

	/// <summary>
	/// Exp[i] is 3 to the power i in the field and Log is its inverse; Log[0] is never set.
	/// </summary>
	private static readonly byte[] Exp = new byte[255];
	private static readonly byte[] Log = new byte[256];

	static Slip39()
	{
		var x = 1;
		for (var i = 0; i < 255; i++)
		{
			Exp[i] = (byte)x;
			Log[x] = (byte)i;
			// Multiplies x by 3: x is doubled, brought back into a byte with 0x11B when bit 8 is
			// set, then XORed with x. From 1 this gives 1, 3, 5, 15, 17.
			var doubled = x << 1;
			if ((doubled & 0x100) != 0)
			{
				doubled ^= 0x11B;
			}
			x ^= doubled;
		}
	}

	public static IReadOnlyList<string> WordList => Slip39Share.WordList;

	/// <summary>Reads and checks one share mnemonic (words, length, checksum, padding).</summary>
	public static Slip39Share Parse(string mnemonic) => Slip39Share.Parse(mnemonic);

	/// <summary>Splits the master secret into <paramref name="shareCount"/> shares of one group, any <paramref name="threshold"/> of which recover it.</summary>
	public static string[] Generate(byte[] masterSecret, byte threshold, byte shareCount, string passphrase = "", int iterationExponent = 1)
	{
		// Crypt splits the secret into equal halves, hence the even length.
		if (masterSecret.Length < 16 || masterSecret.Length % 2 != 0)
		{
			throw new Slip39Exception("The master secret must be at least 16 bytes long and of even length.");
		}
		if (threshold < 1 || threshold > shareCount || shareCount > MaxShareCount)
		{
			throw new Slip39Exception($"The threshold must be between 1 and the number of shares, which is at most {MaxShareCount}.");
		}
		if (threshold == 1 && shareCount > 1)
		{
			throw new Slip39Exception("With a threshold of 1 there must be exactly one share.");
		}
		if (iterationExponent is < 0 or > 15)
		{
			throw new Slip39Exception("The iteration exponent must be between 0 and 15.");
		}

		// A random 15-bit identifier (0 to 32767) ties the shares of one set together and enters
		// the salt of non-extendable shares.
		var identifier = RandomNumberGenerator.GetInt32(1 << 15);
		var encrypted = Crypt(masterSecret, passphrase, iterationExponent, identifier, extendable: true, encrypt: true);
		return SplitSecret(threshold, shareCount, encrypted)
			.Select((value, index) => new Slip39Share(identifier, true, iterationExponent, 0, 1, 1, index, threshold, value).ToMnemonic())
			.ToArray();
	}

	/// <summary>Combines share mnemonics (of one or more groups) back into the master secret.</summary>
	public static byte[] Combine(IEnumerable<string> mnemonics, string passphrase = "")
	{
		var shares = mnemonics.Select(Parse).ToList();
		if (shares.Count == 0)
		{
			throw new Slip39Exception("No shares were given.");
		}

		var first = shares[0];
		// A mismatch in any of these fields throws and names the field.
		RequireSame(shares, s => s.Identifier, "identifiers: they belong to different sets");
		RequireSame(shares, s => s.Extendable, "extendable flags: they belong to different sets");
		RequireSame(shares, s => s.IterationExponent, "iteration exponents");
		RequireSame(shares, s => s.GroupThreshold, "group thresholds");
		RequireSame(shares, s => s.GroupCount, "group counts");
		RequireSame(shares, s => s.Value.Length, "lengths");

		var groups = shares.GroupBy(s => s.GroupIndex).ToList();
		// Exactly GroupThreshold groups are required; fewer or more both throw.
		if (groups.Count != first.GroupThreshold)
		{
			throw new Slip39Exception(groups.Count < first.GroupThreshold
				? $"Shares of {first.GroupThreshold} groups are needed; shares of {groups.Count} given."
				: $"Shares of {first.GroupThreshold} groups are needed, not more; shares of {groups.Count} given.");
		}

		var groupShares = new List<(int Index, byte[] Value)>();
		foreach (var group in groups)
		{
			var members = group.ToList();
			RequireSame(members, s => s.MemberThreshold, $"member thresholds in group {group.Key + 1}");
			if (members.Select(s => s.MemberIndex).Distinct().Count() != members.Count)
			{
				throw new Slip39Exception($"The same share was given twice (group {group.Key + 1}).");
			}
			var threshold = members[0].MemberThreshold;
			if (members.Count != threshold)
			{
				// Messages count from 1: with one group and a threshold of 2, three shares give "2
				// shares are needed, not more; 3 given."
				var needs = first.GroupCount == 1 ? $"{threshold} shares are needed" : $"Group {group.Key + 1} needs {threshold} shares";
				throw new Slip39Exception(members.Count < threshold
					? $"{needs}; {members.Count} given."
					: $"{needs}, not more; {members.Count} given.");
			}
			groupShares.Add((group.Key, RecoverSecret(threshold, members.Select(s => (s.MemberIndex, s.Value)).ToList())));
		}

		// The group secrets are themselves points, at their group indices, of the polynomial
		// hiding the encrypted master secret.
		var encrypted = RecoverSecret(first.GroupThreshold, groupShares);
		return Crypt(encrypted, passphrase, first.IterationExponent, first.Identifier, first.Extendable, encrypt: false);
	}

	private static void RequireSame<T>(List<Slip39Share> shares, Func<Slip39Share, T> field, string what)
	{
		if (shares.Select(field).Distinct().Count() > 1)
		{
			throw new Slip39Exception($"The shares have different {what}.");
		}
	}

	/// <summary>
	/// With threshold t, the t-2 random shares, the digest at 254 and the secret at 255 fix a
	/// polynomial of degree t-1, and the other shares are its values at t-2 up to count-1. For t=3
	/// and count=5, share 0 is random and shares 1 to 4 are interpolated.
	/// </summary>
	private static List<byte[]> SplitSecret(int threshold, int count, byte[] secret)
	{
		if (threshold == 1)
		{
			return Enumerable.Repeat(secret, count).ToList();
		}

		var random = RandomNumberGenerator.GetBytes(secret.Length - DigestLength);
		// The digest point is 4 bytes of HMAC-SHA256, keyed by random bytes over the secret,
		// followed by those random bytes, so it is as long as the secret.
		var digest = Digest(random, secret).Concat(random).ToArray();
		var points = new List<(int Index, byte[] Value)>();
		for (var i = 0; i < threshold - 2; i++)
		{
			points.Add((i, RandomNumberGenerator.GetBytes(secret.Length)));
		}
		var shares = points.Select(p => p.Value).ToList();
		points.Add((DigestIndex, digest));
		points.Add((SecretIndex, secret));
		for (var i = threshold - 2; i < count; i++)
		{
			shares.Add(Interpolate(i, points));
		}
		return shares;
	}

	private static byte[] RecoverSecret(int threshold, List<(int Index, byte[] Value)> shares)
	{
		if (threshold == 1)
		{
			return shares[0].Value;
		}

		var secret = Interpolate(SecretIndex, shares);
		var digest = Interpolate(DigestIndex, shares);
		// The first 4 bytes of the digest point must equal the HMAC of the secret keyed by its
		// remaining bytes.
		if (!Digest(digest[DigestLength..], secret).SequenceEqual(digest[..DigestLength]))
		{
			throw new Slip39Exception("The shares do not combine to a valid secret (invalid digest).");
		}
		return secret;
	}

	private static byte[] Digest(byte[] random, byte[] secret) => HMACSHA256.HashData(random, secret)[..DigestLength];

	/// <summary>
	/// Lagrange interpolation at x, byte by byte. Asking for an existing point's index returns its
	/// value, which also keeps x XOR index from being 0 below.
	/// </summary>
	private static byte[] Interpolate(int x, List<(int Index, byte[] Value)> points)
	{
		foreach (var (index, value) in points)
		{
			if (index == x)
			{
				return value;
			}
		}

		var result = new byte[points[0].Value.Length];
		for (var i = 0; i < points.Count; i++)
		{
			var logBasis = 0;
			for (var j = 0; j < points.Count; j++)
			{
				if (j != i)
				{
					// Subtraction in this field is XOR, so each factor (x - xj)/(xi - xj) becomes
					// a difference of logs.
					logBasis += Log[x ^ points[j].Index] - Log[points[i].Index ^ points[j].Index];
				}
			}
			// Brings a possibly negative sum into 0 to 254, e.g. -3 becomes 252.
			logBasis = ((logBasis % 255) + 255) % 255;
			var y = points[i].Value;
			for (var k = 0; k < result.Length; k++)
			{
				// Zero bytes add nothing and have no logarithm, so they are skipped.
				if (y[k] != 0)
				{
					result[k] ^= Exp[(Log[y[k]] + logBasis) % 255];
				}
			}
		}
		return result;
	}

	private static byte[] Crypt(byte[] input, string passphrase, int iterationExponent, int identifier, bool extendable, bool encrypt)
	{
		// Only characters from space to tilde are accepted, when encrypting and when decrypting.
		if (passphrase.Any(c => c is < ' ' or > '~'))
		{
			throw new Slip39Exception("The passphrase may hold only printable ASCII characters.");
		}

		var half = input.Length / 2;
		var left = input[..half];
		var right = input[half..];
		// Non-extendable shares are salted with "shamir" and the identifier's high and low bytes;
		// extendable ones use no prefix.
		byte[] saltPrefix = extendable ? [] : [.. "shamir"u8, (byte)(identifier >> 8), (byte)identifier];
		var passphraseBytes = Encoding.ASCII.GetBytes(passphrase);
		for (var step = 0; step < 4; step++)
		{
			// Decryption runs the rounds numbered 3 down to 0. Each round keys PBKDF2-SHA256 with
			// the round byte plus the passphrase, salts it with the right half, and uses 2500 << e
			// iterations, which is 5000 for the default e of 1.
			var round = (byte)(encrypt ? step : 3 - step);
			var key = Rfc2898DeriveBytes.Pbkdf2([round, .. passphraseBytes], [.. saltPrefix, .. right], 2500 << iterationExponent, HashAlgorithmName.SHA256, half);
			var next = new byte[half];
			for (var k = 0; k < half; k++)
			{
				next[k] = (byte)(left[k] ^ key[k]);
			}
			(left, right) = (right, next);
		}
		// The halves come out swapped, which undoes the loop's last swap so decryption mirrors
		// encryption.
		return [.. right, .. left];
	}
}
