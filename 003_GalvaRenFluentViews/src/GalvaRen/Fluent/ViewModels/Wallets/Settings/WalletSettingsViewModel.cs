/*
 * Presents a wallet's settings and writes each change into the wallet file at once. Most
 * properties read straight from the file, and their setters go through Set. The name is handled
 * apart: it is checked on each edit and applied by ApplyName, either on Next, which leaves only on
 * success, or when the page is left and not kept in history. The coinjoin settings are a separate
 * view model for the same wallet. Resync asks for confirmation before running on a worker thread.
 */
using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Models;
using GalvaRen.Wallets;
using ReactiveUI;
using ScriptType = GalvaRen.Fluent.Models.Wallets.ScriptType;

namespace GalvaRen.Fluent.ViewModels.Wallets.Settings;

/// <summary>
/// The wallet's own settings, kept in its file: General (name, workflows, address types), Coinjoin and Tools.
/// The name is taken when the page is left with a valid one.
/// </summary>
public class WalletSettingsViewModel : RoutableViewModel
{
	private readonly WalletViewModel _walletViewModel;
	private readonly Wallet _wallet;
	private string _walletName;
	private int _selectedTab;

	public WalletSettingsViewModel(WalletViewModel walletViewModel)
	{
		_walletViewModel = walletViewModel;
		_wallet = walletViewModel.WalletModel!.Wallet;
		_walletName = walletViewModel.Name;
		Title = "Wallet Settings";
		IsWatchOnly = _wallet.IsWatchOnly;
		CoinJoinSettings = new WalletCoinJoinSettingsViewModel(walletViewModel.WalletModel);
		IsHardwareWallet = _wallet.File.Type == WalletType.Hardware;
		// One receive script type for each account key in the wallet file.
		ReceiveScriptTypes = _wallet.File.AccountKeys.Select(a => ScriptType.From(a.ScriptType)).ToList();
		// Automatic comes first, then one entry for each account key, mapped by enum name.
		// Enum.Parse throws if a script type's name has no matching PreferredScriptPubKeyType
		// member.
		ChangeScriptPubKeyTypes = [PreferredScriptPubKeyType.Automatic, .. _wallet.File.AccountKeys.Select(a => Enum.Parse<PreferredScriptPubKeyType>(a.ScriptType.ToString()))];
		// Skip(1) keeps the starting name from being checked.
		this.WhenAnyValue(x => x.WalletName).Skip(1).Subscribe(name => SetError(nameof(WalletName), Services.WalletManager.ValidateName(name, _walletViewModel.Name)));

		NextCommand = ReactiveCommand.Create(() =>
		{
			if (ApplyName())
			{
				Navigate().Clear();
			}
		});
		VerifyRecoveryWordsCommand = ReactiveCommand.Create(() => Navigate().To(new WalletVerifyRecoveryWordsViewModel(_wallet)));
		ResyncWalletCommand = ReactiveCommand.CreateFromTask(ResyncAsync);
	}

	public int SelectedTab
	{
		get => _selectedTab;
		set => this.RaiseAndSetIfChanged(ref _selectedTab, value);
	}

	public bool IsWatchOnly { get; }

	/// <summary>
	/// The Coinjoin tab's settings.
	/// </summary>
	public WalletCoinJoinSettingsViewModel CoinJoinSettings { get; }

	public string WalletName
	{
		get => _walletName;
		set => this.RaiseAndSetIfChanged(ref _walletName, value);
	}

	public bool IsHardwareWallet { get; }

	public bool PreferPsbtWorkflow
	{
		get => _wallet.File.PreferPsbtWorkflow;
		set => Set(() => _wallet.File.PreferPsbtWorkflow = value);
	}

	/// <summary>
	/// Whether the wallet can send: it holds its key, or a hardware wallet does.
	/// </summary>
	public bool IsSendWorkflowVisible => !IsWatchOnly || IsHardwareWallet;

	public IEnumerable<SendWorkflow> SendWorkflows { get; } = Enum.GetValues<SendWorkflow>();

	public SendWorkflow DefaultSendWorkflow
	{
		get => _wallet.File.DefaultSendWorkflow;
		set => Set(() => _wallet.File.DefaultSendWorkflow = value);
	}

	public bool SeveralReceivingScriptTypes => ReceiveScriptTypes.Count > 1;

	public IReadOnlyList<ScriptType> ReceiveScriptTypes { get; }

	public ScriptType DefaultReceiveScriptType
	{
		get => ScriptType.From(_wallet.File.PreferredScriptType);
		// Any choice other than Taproot is stored as SegWit.
		set => Set(() => _wallet.File.PreferredScriptType = value == ScriptType.Taproot ? GalvaRen.Wallets.ScriptType.Taproot : GalvaRen.Wallets.ScriptType.SegWit);
	}

	public IReadOnlyList<PreferredScriptPubKeyType> ChangeScriptPubKeyTypes { get; }

	public PreferredScriptPubKeyType SelectedChangeScriptPubKeyType
	{
		get => _wallet.File.ChangeScriptPubKeyType;
		set => Set(() => _wallet.File.ChangeScriptPubKeyType = value);
	}

	public ICommand VerifyRecoveryWordsCommand { get; }

	public ICommand ResyncWalletCommand { get; }

	public override void OnNavigatedFrom(bool isInHistory)
	{
		base.OnNavigatedFrom(isInHistory);
		// When isInHistory is false, the typed name is applied. The result is ignored here, so a
		// failed rename only sets the error.
		if (!isInHistory)
		{
			ApplyName();
		}
	}

	/// <summary>
	/// Renames the wallet when the name changed; false when the new name can't be had.
	/// </summary>
	private bool ApplyName()
	{
		// Trimmed text equal to the current name counts as unchanged, so no rename or error
		// follows; for example " Main " against Main.
		if (WalletName.Trim() == _walletViewModel.Name)
		{
			return true;
		}

		var error = _walletViewModel.Rename(WalletName);
		SetError(nameof(WalletName), error);
		return error is null;
	}

	/// <summary>
	/// Applies the change, saves the wallet file and raises the change notice. CallerMemberName
	/// fills in the property whose setter called Set, so the right notice is raised without naming
	/// it.
	/// </summary>
	private void Set(Action change, [System.Runtime.CompilerServices.CallerMemberName] string name = "")
	{
		change();
		_wallet.Save();
		this.RaisePropertyChanged(name);
	}

	private async Task ResyncAsync()
	{
		// Shown on the compact dialog screen. Any result other than Normal, such as a cancel,
		// stops here.
		var confirmed = await NavigateDialogAsync(new ResyncWalletDialogViewModel(), NavigationTarget.CompactDialogScreen);
		if (confirmed.Kind != DialogResultKind.Normal)
		{
			return;
		}

		IsBusy = true;
		try
		{
			// The resync runs on a worker thread, and any exception is shown as an error instead
			// of escaping the command.
			await Task.Run(_wallet.Resync);
		}
		catch (Exception ex)
		{
			await this.ShowErrorAsync("Resync Wallet", ex.Message, "The wallet's transactions couldn't be read from the chain.");
		}
		finally
		{
			IsBusy = false;
		}
	}
}
