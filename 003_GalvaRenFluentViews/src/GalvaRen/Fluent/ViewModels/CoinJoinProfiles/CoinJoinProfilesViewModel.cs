/*
 * Offers the three preset profiles plus at most one custom profile, and keeps the choice in
 * DefaultCoinJoinProfile. On Next it writes the chosen profile's name and settings into the wallet
 * file, registers the wallet with the wallet manager, and clears this page's stack.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.CoinJoinProfiles;

/// <summary>
/// The last step of adding a wallet: its coinjoin profile; Done writes the wallet file.
/// </summary>
public class CoinJoinProfilesViewModel : RoutableViewModel
{
	private CoinJoinProfileViewModelBase _defaultCoinJoinProfile;

	public CoinJoinProfilesViewModel(WalletFile wallet)
	{
		Title = "Coinjoin Strategy";
		EnableCancel = true;
		CoinJoinProfiles = [new EconomicCoinJoinProfileViewModel(), new SpeedyCoinJoinProfileViewModel(), new PrivateCoinJoinProfileViewModel()];
		// The economic preset comes first in the list, so it is the choice until the user picks
		// another.
		_defaultCoinJoinProfile = CoinJoinProfiles[0];

		CustomizeCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			// The dialog starts from the current choice's values and opens on this page's own
			// stack, so its Back returns here.
			var result = await NavigateDialogAsync(new ManualCoinJoinProfileDialogViewModel(DefaultCoinJoinProfile), CurrentTarget);
			// Back, Cancel or a dialog closed by its host leave the list and the choice unchanged;
			// only Next supplies a profile.
			if (result is { Kind: DialogResultKind.Normal, Result: { } manual })
			{
				// Removing the earlier custom profile keeps at most one in the list, so each
				// customization replaces the last.
				if (CoinJoinProfiles.OfType<ManualCoinJoinProfileViewModel>().FirstOrDefault() is { } previous)
				{
					CoinJoinProfiles.Remove(previous);
				}

				CoinJoinProfiles.Add(manual);
				DefaultCoinJoinProfile = manual;
			}
		});

		NextCommand = ReactiveCommand.Create(() =>
		{
			// The title becomes the stored profile name, for example "Minimize Costs" or "Custom".
			wallet.CoinJoin.ProfileName = DefaultCoinJoinProfile.Title;
			wallet.CoinJoin.AnonScoreTarget = DefaultCoinJoinProfile.AnonScoreTarget;
			wallet.CoinJoin.RedCoinIsolation = DefaultCoinJoinProfile.RedCoinIsolation;
			wallet.CoinJoin.FeeRateMedianTimeFrameHours = DefaultCoinJoinProfile.FeeRateMedianTimeFrameHours;
			Services.WalletManager.Add(wallet);
			// Clearing calls OnNavigatedFrom(false) on every page of this stack, so none can be
			// reached again with Back.
			Navigate().Clear();
		});
	}

	public ObservableCollection<CoinJoinProfileViewModelBase> CoinJoinProfiles { get; }

	public CoinJoinProfileViewModelBase DefaultCoinJoinProfile
	{
		get => _defaultCoinJoinProfile;
		set => this.RaiseAndSetIfChanged(ref _defaultCoinJoinProfile, value);
	}

	public ICommand CustomizeCommand { get; }
}
