/*
 * Turns a SLIP-0039 share mnemonic into its fields and back again. Parse maps each word to its
 * 10-bit index in the embedded 1024-word list. It then checks the length, checksum and padding,
 * unpacks the four header words bit by bit and packs the value words into bytes. ToMnemonic runs
 * the same layout in reverse and appends a fresh checksum. Both directions compute Polymod over a
 * customization string chosen by the extendable flag, so Parse reads that flag before it checks
 * the checksum.
 */
using System.Numerics;
using System.Reflection;

namespace GalvaRen.Crypto;

public sealed class Slip39Exception(string message) : Exception(message);

/// <summary>
/// One SLIP-0039 share as read from its mnemonic. Thresholds and counts hold their actual values
/// (the mnemonic stores them minus one); indices are the stored x values.
/// </summary>
public sealed record Slip39Share(
	int Identifier,
	bool Extendable,
	int IterationExponent,
	int GroupIndex,
	int GroupThreshold,
	int GroupCount,
	int MemberIndex,
	int MemberThreshold,
	byte[] Value)
{
	/// <summary>
	/// Each word carries 10 bits, the index of one of the 1024 list words.
	/// </summary>
	private const int RadixBits = 10;
	private const int HeaderWords = 4;
	private const int ChecksumWords = 3;
	/// <summary>
	/// Four header words, three checksum words and at least 13 value words make 20 the shortest
	/// share.
	/// </summary>
	private const int MinWords = HeaderWords + ChecksumWords + 13;

	/// <summary>
	/// Loaded once, on first access, and shared by Parse and ToMnemonic: the words in index order
	/// and the map from word back to index.
	/// </summary>
	private static readonly Lazy<(string[] Words, Dictionary<string, int> Indices)> List = new(LoadWordList);

	internal static IReadOnlyList<string> WordList => List.Value.Words;

	internal static Slip39Share Parse(string mnemonic)
	{
		// A null separator array splits on any whitespace, and RemoveEmptyEntries drops the empty
		// pieces left by repeated spaces.
		var words = mnemonic.Split((char[]?)null, StringSplitOptions.RemoveEmptyEntries);
		var data = new int[words.Length];
		for (var i = 0; i < words.Length; i++)
		{
			// Words are lower-cased before lookup. The first word not in the list stops parsing
			// and is reported with its 1-based position.
			if (!List.Value.Indices.TryGetValue(words[i].ToLowerInvariant(), out data[i]))
			{
				throw new Slip39Exception($"Unknown word \"{words[i]}\" (word {i + 1}).");
			}
		}

		if (data.Length < MinWords)
		{
			throw new Slip39Exception($"A share has at least {MinWords} words; this one has {data.Length}.");
		}

		// Example: 20 words leave 13 value words, which is 130 bits. The value must be whole
		// 16-bit units plus at most 8 padding bits. 130 % 16 = 2 passes, while a remainder above 8
		// is rejected.
		var valueBits = (data.Length - HeaderWords - ChecksumWords) * RadixBits;
		if (valueBits % 16 > 8)
		{
			throw new Slip39Exception($"A share of {data.Length} words is not a valid length.");
		}

		// The extendable flag is bit 4 of the second word, and it selects the customization string
		// that the checksum is computed with.
		var extendable = ((data[1] >> 4) & 1) == 1;
		// Polymod over the customization characters and every word, checksum words included, comes
		// out as 1 for a correct share.
		if (Polymod(Customization(extendable), data) != 1)
		{
			throw new Slip39Exception("The share's checksum is invalid: a word is mistyped or missing.");
		}

		// Whole 16-bit units as bytes: 130 bits give 130 / 16 * 2 = 16 bytes, and the 2 leftover
		// bits are padding.
		var valueLength = valueBits / 16 * 2;
		var value = BigInteger.Zero;
		// The value words are shifted in most significant first, 10 bits at a time.
		foreach (var word in data.AsSpan(HeaderWords, data.Length - HeaderWords - ChecksumWords))
		{
			value = (value << RadixBits) | word;
		}
		// Every bit above the byte length is padding and must be zero. This check also keeps
		// ToBytes from receiving more bytes than its length.
		if (value >> (valueLength * 8) != 0)
		{
			throw new Slip39Exception("The share's padding is invalid.");
		}

		// Word 0 plus the top 5 bits of word 1 form the 15-bit identifier. The group count
		// straddles words 2 and 3: the low 2 bits of word 2 are its high bits, and the top 2 bits
		// of word 3 are its low bits.
		var share = new Slip39Share(
			Identifier: (data[0] << 5) | (data[1] >> 5),
			Extendable: extendable,
			IterationExponent: data[1] & 0xF,
			GroupIndex: data[2] >> 6,
			GroupThreshold: ((data[2] >> 2) & 0xF) + 1,
			GroupCount: (((data[2] & 3) << 2) | (data[3] >> 8)) + 1,
			MemberIndex: (data[3] >> 4) & 0xF,
			MemberThreshold: (data[3] & 0xF) + 1,
			Value: ToBytes(value, valueLength));

		if (share.GroupThreshold > share.GroupCount)
		{
			throw new Slip39Exception($"The share's group threshold ({share.GroupThreshold}) is greater than its group count ({share.GroupCount}).");
		}
		return share;
	}

	internal string ToMnemonic()
	{
		// The word count rounds up: 16 bytes are 128 bits and need 13 words, so the top 2 bits
		// stay zero padding.
		var valueWords = (Value.Length * 8 + RadixBits - 1) / RadixBits;
		var data = new int[HeaderWords + valueWords + ChecksumWords];
		data[0] = Identifier >> 5;
		data[1] = ((Identifier & 0x1F) << 5) | ((Extendable ? 1 : 0) << 4) | IterationExponent;
		// Thresholds and count are stored minus one. The top 2 bits of GroupCount - 1 end word 2,
		// and its low 2 bits begin word 3.
		data[2] = (GroupIndex << 6) | ((GroupThreshold - 1) << 2) | ((GroupCount - 1) >> 2);
		data[3] = (((GroupCount - 1) & 3) << 8) | (MemberIndex << 4) | (MemberThreshold - 1);

		var value = new BigInteger(Value, isUnsigned: true, isBigEndian: true);
		for (var i = 0; i < valueWords; i++)
		{
			// The lowest 10 bits go into the last value word, so the words read most significant
			// first, as Parse expects.
			data[HeaderWords + valueWords - 1 - i] = (int)((value >> (i * RadixBits)) & 1023);
		}

		// The three checksum words are still zero here. XOR with 1 makes the finished share's
		// Polymod come out as 1, the value Parse checks for.
		var checksum = Polymod(Customization(Extendable), data) ^ 1;
		for (var i = 0; i < ChecksumWords; i++)
		{
			// Splits the 30-bit checksum into three words, highest 10 bits first.
			data[data.Length - ChecksumWords + i] = (checksum >> (RadixBits * (ChecksumWords - 1 - i))) & 1023;
		}
		return string.Join(' ', data.Select(i => List.Value.Words[i]));
	}

	private static string Customization(bool extendable) => extendable ? "shamir_extendable" : "shamir";

	private static int Polymod(string customization, IEnumerable<int> values)
	{
		int[] gen = [0xE0E040, 0x1C1C080, 0x3838100, 0x7070200, 0xE0E0009, 0x1C0C2412, 0x38086C24, 0x3090FC48, 0x21B1F890, 0x3F3F120];
		var chk = 1;
		foreach (var v in customization.Select(c => (int)c).Concat(values))
		{
			// The top 10 bits of the 30-bit state are shifted out, and each set bit among them
			// XORs in the matching constant from gen.
			var b = chk >> 20;
			chk = ((chk & 0xFFFFF) << 10) ^ v;
			for (var i = 0; i < 10; i++)
			{
				if (((b >> i) & 1) != 0)
				{
					chk ^= gen[i];
				}
			}
		}
		return chk;
	}

	private static byte[] ToBytes(BigInteger value, int length)
	{
		var bytes = value.ToByteArray(isUnsigned: true, isBigEndian: true);
		var result = new byte[length];
		// Left-pads with zeros: a 15-byte integer lands at index 1 of a 16-byte result.
		bytes.CopyTo(result, length - bytes.Length);
		return result;
	}

	private static (string[], Dictionary<string, int>) LoadWordList()
	{
		using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("GalvaRen.Crypto.slip39-wordlist.txt")
			?? throw new InvalidOperationException("The SLIP-0039 word list is not embedded.");
		using var reader = new StreamReader(stream);
		// Entries are trimmed, so CRLF endings and blank lines don't count. Each word's index is
		// its position among the non-empty lines, counted from zero.
		var words = reader.ReadToEnd().Split('\n', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		if (words.Length != 1024)
		{
			throw new InvalidOperationException($"The SLIP-0039 word list has {words.Length} words, not 1024.");
		}
		// ToDictionary throws if a word appears twice.
		return (words, words.Select((w, i) => (w, i)).ToDictionary(p => p.w, p => p.i));
	}
}
