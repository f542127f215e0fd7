/*
 * The fee step of the send flow: it takes a fee rate from the estimates or one typed by hand, then
 * builds the payment from the shared TransactionInfo. When automatically chosen coins carry more
 * than one distinct label set, the privacy dialog opens. Its rebuilt payment replaces the first
 * one before the preview page opens.
 */
using System.Reactive.Linq;
using GalvaRen.Fluent.Extensions;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using NBitcoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Send;

/// <summary>
/// The fee step: a rate picked on the estimates' chart or typed in the advanced dialog; Next builds the payment.
/// </summary>
public class SendFeeViewModel : RoutableViewModel
{
	private readonly TransactionInfo _info;

	public SendFeeViewModel(TransactionInfo info)
	{
		_info = info;
		Title = "Send";
		EnableBack = true;
		EnableCancel = true;
		CustomFeeViewModel = new FeeDisplayPickBaseViewModel(Services.FeeRateProvider.GetFeeEstimates());
		AdvancedOptionsCommand = ReactiveCommand.CreateFromTask(ShowAdvancedAsync);
		NextCommand = ReactiveCommand.CreateFromTask(NextAsync);
	}

	public FeeDisplayPickBaseViewModel CustomFeeViewModel { get; }

	public ReactiveCommand<System.Reactive.Unit, System.Reactive.Unit> AdvancedOptionsCommand { get; }

	private async Task ShowAdvancedAsync()
	{
		// Passes null when a custom rate is already shown, otherwise the currently picked rate as
		// the dialog's starting value.
		var result = await NavigateDialogAsync(new CustomFeeRateDialogViewModel(CustomFeeViewModel.IsCustomFeeVisible ? null : CustomFeeViewModel.FeeRate), CurrentTarget);
		if (result.Kind == DialogResultKind.Normal)
		{
			CustomFeeViewModel.SetCustomFeeRate(result.Result);
		}
	}

	private async Task NextAsync()
	{
		_info.FeeRate = new FeeRate(CustomFeeViewModel.FeeRate);
		BuiltPayment payment;
		try
		{
			payment = _info.Build();
		}
		catch (InvalidOperationException ex)
		{
			await this.ShowErrorAsync(Title, ex.Message, "The payment can't be made.");
			return;
		}

		// Each coin's labels are sorted and joined into one key, so the same labels in another
		// order count as one set. Hand-picked coins skip this check.
		if (!_info.IsManualSelection && payment.SpentCoins.Select(c => string.Join(",", c.Key.Labels.Order())).Distinct().Count() > 1)
		{
			var privacy = await NavigateDialogAsync(new PrivacyControlViewModel(_info, payment), CurrentTarget);
			if (privacy.Kind != DialogResultKind.Normal || privacy.Result is null)
			{
				return;
			}

			payment = privacy.Result;
		}

		Navigate().To(new TransactionPreviewViewModel(_info, payment));
	}
}
