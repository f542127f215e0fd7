using System.Reactive;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.History.Features;

/// <summary>
/// Asks to confirm a fee bump and what it costs; Next broadcasts it, a refusal shows as an error.
/// </summary>
public abstract class FeeBumpDialogViewModel : DialogViewModelBase<Unit>
{
	protected FeeBumpDialogViewModel(Wallet wallet, FeeBump bump)
	{
		Bump = bump;
		Fee = new Amount(bump.Cost);
		EnableCancel = true;
		NextCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			IsBusy = true;
			try
			{
				await Task.Run(() => wallet.Broadcast(bump.Transaction, bump.Labels, bump.Kind));
				Close();
			}
			catch (InvalidOperationException ex)
			{
				await this.ShowErrorAsync(Title, ex.Message, "The network refused the transaction.");
			}
			finally
			{
				IsBusy = false;
			}
		});
	}

	public FeeBump Bump { get; }

	public Amount Fee { get; }
}
