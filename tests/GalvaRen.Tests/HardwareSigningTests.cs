/*
 * Checks, for both SegWit and Taproot receive keys, that a device can sign for a watch-only wallet
 * built only from its fingerprint and xpub. The wallet is funded and synchronized on a fresh
 * regtest chain in a temporary directory. It then builds an unsigned payment and passes the
 * payment's PSBT to the device. The signed result must finalize, broadcast, and show up at the
 * destination.
 */
using GalvaRen.Fluent;
using GalvaRen.Models;
using GalvaRen.Stubs.Chain;
using GalvaRen.Stubs.HardwareWallet;
using GalvaRen.Wallets;
using NBitcoin;

namespace GalvaRen.Tests;

public class HardwareSigningTests
{
	[Theory]
	[InlineData(GalvaRen.Wallets.ScriptType.SegWit)]
	[InlineData(GalvaRen.Wallets.ScriptType.Taproot)]
	public void TheDeviceSignsAPaymentOfItsWatchOnlyWallet(GalvaRen.Wallets.ScriptType scriptType)
	{
		var dataDir = Path.Combine(Path.GetTempPath(), "galvaren-tests-" + Guid.NewGuid().ToString("N"));
		var chain = new LocalChain(dataDir, Network.RegTest);
		var device = HardwareWalletDevice.Enumerate(new HardwareWalletDeviceSetting("Device", new Mnemonic(Wordlist.English, WordCount.Twelve).ToString())).Single();
		var file = WalletKeys.CreateWatchOnly("Hardware", device.Fingerprint, device.GetXpub, Network.RegTest);
		var manager = new WalletManager(dataDir);
		manager.Add(file);
		var wallet = new Wallet(file, manager, chain);
		chain.Pay(wallet.GetAddress(wallet.GetNextKey(scriptType, isInternal: false)), Money.Coins(0.01m));
		chain.Mine();
		wallet.Synchronize();

		var destination = new Key().GetAddress(ScriptPubKeyType.Segwit, Network.RegTest);
		// With sign: false the payment stays unsigned, because the wallet was created from public
		// data only; the device adds the signatures to the PSBT made from it.
		var payment = PaymentBuilder.Build(wallet, destination, Money.Coins(0.004m), new FeeRate(2m), sign: false);
		var psbt = device.SignPsbt(PaymentBuilder.CreatePsbt(wallet, payment));

		// TryFinalize succeeds only when every input has the signature data it needs, so this
		// shows the device signed all of them.
		Assert.True(psbt.TryFinalize(out _));
		chain.Broadcast(psbt.ExtractTransaction());
		wallet.Synchronize();
		Assert.Contains(chain.GetTransactions([destination.ScriptPubKey]), t => t.Transaction.Outputs.Any(o => o.Value == Money.Coins(0.004m)));
	}
}
