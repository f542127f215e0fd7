using GalvaRen.Fluent.ViewModels.CoinJoinProfiles;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;

namespace GalvaRen.Fluent.ViewModels.AddWallet;

/// <summary>
/// The success page; after a moment it goes on to the choice of a coinjoin profile.
/// </summary>
public class AddedWalletPageViewModel(WalletFile wallet) : RoutableViewModel
{
	public static TimeSpan Delay { get; set; } = TimeSpan.FromSeconds(2);

	public WalletFile Wallet { get; } = wallet;

	public override async void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		await Task.Delay(Delay);
		if (IsActive)
		{
			Navigate().To(new CoinJoinProfilesViewModel(Wallet), NavigationMode.Skip);
		}
	}
}
