/*
 * Checks the Slip39 share code against JSON test vectors and a random round trip. Vectors reads
 * Data/slip39-vectors.json from the test output folder. Each vector is combined with the
 * passphrase "TREZOR". A vector with an empty secret must be rejected; any other must yield that
 * hex secret and that mainnet extended private key. The round trip splits a random 16-byte secret
 * into three shares, needing two, and rebuilds it from different pairs.
 */
using System.Text.Json;
using GalvaRen.Crypto;
using NBitcoin;

namespace GalvaRen.Tests;

public class Slip39Tests
{
	public static TheoryData<string, string[], string, string> Vectors()
	{
		var data = new TheoryData<string, string[], string, string>();
		using var json = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "slip39-vectors.json")));
		foreach (var v in json.RootElement.EnumerateArray())
		{
			// Each vector is a positional array: description, the mnemonic strings, the hex
			// secret, and the expected extended private key.
			data.Add(v[0].GetString()!, v[1].EnumerateArray().Select(m => m.GetString()!).ToArray(), v[2].GetString()!, v[3].GetString()!);
		}
		return data;
	}

	[Theory]
	[MemberData(nameof(Vectors))]
	public void PublishedVectorsCombineOrAreRejected(string description, string[] mnemonics, string secret, string xprv)
	{
		// An empty secret marks a set that must fail; the test only requires that the error
		// carries a message.
		if (secret.Length == 0)
		{
			var error = Assert.Throws<Slip39Exception>(() => Slip39.Combine(mnemonics, "TREZOR"));
			Assert.False(string.IsNullOrEmpty(error.Message), description);
			return;
		}
		var combined = Slip39.Combine(mnemonics, "TREZOR");
		Assert.Equal(secret, Convert.ToHexStringLower(combined));
		// The combined bytes serve as a BIP32 seed, so the master key must match the vector too.
		Assert.Equal(xprv, ExtKey.CreateFromSeed(combined).GetWif(Network.Main).ToString());
	}

	[Fact]
	public void TwoOfThreeSharesRoundTrip()
	{
		var secret = RandomUtils.GetBytes(16);
		var shares = Slip39.Generate(secret, 2, 3, "pass");

		var parsed = shares.Select(Slip39.Parse).ToList();
		// All three shares must share the first one's identifier, have member threshold 2, and
		// carry a 16-byte value.
		Assert.All(parsed, s => Assert.Equal((parsed[0].Identifier, 2, 16), (s.Identifier, s.MemberThreshold, s.Value.Length)));
		Assert.All(shares, s => Assert.Equal(20, s.Split(' ').Length));
		// The pair (2, 1) is passed in reverse order, so share order must not matter.
		foreach (var pair in new[] { (0, 1), (0, 2), (2, 1) })
		{
			Assert.Equal(secret, Slip39.Combine([shares[pair.Item1], shares[pair.Item2]], "pass"));
		}
		// One share is below the threshold of 2, so Combine must throw.
		Assert.Throws<Slip39Exception>(() => Slip39.Combine([shares[0]], "pass"));
	}
}
