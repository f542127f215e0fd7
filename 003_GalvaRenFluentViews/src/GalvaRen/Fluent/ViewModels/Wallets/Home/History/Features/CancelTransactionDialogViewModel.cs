/*
 * The fee-bump confirmation dialog with the cancel title; the base class confirms and broadcasts.
 */
using GalvaRen.Wallets;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.History.Features;

public class CancelTransactionDialogViewModel : FeeBumpDialogViewModel
{
	public CancelTransactionDialogViewModel(Wallet wallet, FeeBump bump) : base(wallet, bump)
	{
		Title = "Cancel Transaction";
	}
}
