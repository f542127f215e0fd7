/*
 * Shows the wallet's public account data, computed once in the constructor. Cancel toggles the
 * private keys: showing them asks for the password in a compact dialog and derives them on a
 * background thread, and hiding them sets them to null. Cancel is enabled only for wallets that
 * are not watch-only, and ShowSensitiveKeys drives the lock icon and the button text.
 */
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using NBitcoin;
using NBitcoin.DataEncoders;
using ReactiveUI;
using ScriptType = GalvaRen.Wallets.ScriptType;

namespace GalvaRen.Fluent.ViewModels.Wallets.Advanced.WalletInfo;

/// <summary>
/// The wallet's public keys, fingerprint and key paths; its private keys only after the password is given.
/// The Cancel button shows and hides them.
/// </summary>
public class WalletInfoViewModel : RoutableViewModel
{
	private readonly Wallet _wallet;
	private bool _showSensitiveKeys;
	private string? _extendedMasterPrivateKey;
	private string? _extendedMasterZprv;
	private string? _extendedAccountPrivateKey;

	public WalletInfoViewModel(Wallet wallet)
	{
		_wallet = wallet;
		Title = "Wallet Info";
		EnableCancel = !wallet.IsWatchOnly;
		MasterKeyFingerprint = wallet.File.MasterFingerprint;
		// Single throws unless exactly one SegWit account key exists. A Taproot key is optional;
		// when it is missing, its path is empty and its public key is null.
		var segWit = wallet.File.AccountKeys.Single(a => a.ScriptType == ScriptType.SegWit);
		var taproot = wallet.File.AccountKeys.SingleOrDefault(a => a.ScriptType == ScriptType.Taproot);
		SegWitAccountKeyPath = $"m/{segWit.KeyPath}";
		TaprootAccountKeyPath = taproot is null ? "" : $"m/{taproot.KeyPath}";
		SegWitExtendedAccountPublicKey = segWit.ExtPubKey;
		TaprootExtendedAccountPublicKey = taproot?.ExtPubKey;
		WpkhOutputDescriptors = $"wpkh([{MasterKeyFingerprint}/{segWit.KeyPath.Replace('\'', 'h')}]{segWit.ExtPubKey}/<0;1>/*)";

		NextCommand = ReactiveCommand.Create(() => Navigate().Clear());
		CancelCommand = ReactiveCommand.CreateFromTask(ToggleSensitiveKeysAsync);
	}

	public bool ShowSensitiveKeys
	{
		get => _showSensitiveKeys;
		private set
		{
			this.RaiseAndSetIfChanged(ref _showSensitiveKeys, value);
			// Both texts are derived from this flag, so their changes are raised here.
			this.RaisePropertyChanged(nameof(LockIconString));
			this.RaisePropertyChanged(nameof(ShowButtonText));
		}
	}

	public string LockIconString => ShowSensitiveKeys ? "lock_open_regular" : "lock_closed_regular";

	public string ShowButtonText => ShowSensitiveKeys ? "Hide sensitive keys" : "Show sensitive keys";

	public string? ExtendedMasterPrivateKey
	{
		get => _extendedMasterPrivateKey;
		private set => this.RaiseAndSetIfChanged(ref _extendedMasterPrivateKey, value);
	}

	public string? ExtendedMasterZprv
	{
		get => _extendedMasterZprv;
		private set => this.RaiseAndSetIfChanged(ref _extendedMasterZprv, value);
	}

	public string? ExtendedAccountPrivateKey
	{
		get => _extendedAccountPrivateKey;
		private set => this.RaiseAndSetIfChanged(ref _extendedAccountPrivateKey, value);
	}

	public string? MasterKeyFingerprint { get; }

	public string SegWitAccountKeyPath { get; }

	public string TaprootAccountKeyPath { get; }

	public bool HasOutputDescriptors => true;

	public string WpkhOutputDescriptors { get; }

	public string SegWitExtendedAccountPublicKey { get; }

	public string? TaprootExtendedAccountPublicKey { get; }

	private async Task ToggleSensitiveKeysAsync()
	{
		if (!ShowSensitiveKeys)
		{
			var password = await NavigateDialogAsync(new PasswordAuthDialogViewModel(_wallet.File, "The private keys show after the wallet's password."), NavigationTarget.CompactDialogScreen);
			// Any dialog result other than Normal leaves the keys hidden and the flag unchanged.
			if (password.Kind != DialogResultKind.Normal)
			{
				return;
			}

			// The master key is read on a thread-pool thread; the account key is then derived from
			// it at the SegWit account path.
			var master = await Task.Run(() => WalletKeys.GetMasterKey(_wallet.File, password.Result!));
			ExtendedMasterPrivateKey = master.ToString(_wallet.Network);
			ExtendedMasterZprv = ToZprv(master);
			ExtendedAccountPrivateKey = master.Derive(WalletKeys.AccountKeyPath(ScriptType.SegWit, _wallet.Network)).ToString(_wallet.Network);
		}
		else
		{
			ExtendedMasterPrivateKey = ExtendedMasterZprv = ExtendedAccountPrivateKey = null;
		}

		// The flag is flipped last, after the keys are set or cleared, so the icon and the button
		// text follow the shown state.
		ShowSensitiveKeys = !ShowSensitiveKeys;
	}

	/// <summary>
	/// The key in the SLIP-132 form for native SegWit: zprv on the main network, vprv on the others.
	/// </summary>
	private string ToZprv(ExtKey key)
	{
		// The four version bytes, chosen by network, are prefixed to the key's bytes, and the
		// whole is Base58Check-encoded.
		byte[] version = _wallet.Network == Network.Main ? [0x04, 0xB2, 0x43, 0x0C] : [0x04, 0x5F, 0x18, 0xBC];
		return Encoders.Base58Check.EncodeData([.. version, .. key.ToBytes()]);
	}
}
