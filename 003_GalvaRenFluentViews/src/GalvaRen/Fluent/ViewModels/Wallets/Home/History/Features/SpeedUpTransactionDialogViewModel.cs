/*
 * The fee-bump confirmation dialog with the speed-up title, which also tells the view whether the
 * wallet pays the bump's fee.
 */
using GalvaRen.Wallets;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.History.Features;

public class SpeedUpTransactionDialogViewModel : FeeBumpDialogViewModel
{
	public SpeedUpTransactionDialogViewModel(Wallet wallet, FeeBump bump) : base(wallet, bump)
	{
		Title = "Speed Up Transaction";
	}

	public bool AreWePayingTheFee => Bump.AreWePayingTheFee;
}
