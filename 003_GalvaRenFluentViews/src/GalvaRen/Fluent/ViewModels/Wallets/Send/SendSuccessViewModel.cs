/*
 * The success page titled Payment sent, opened after a broadcast.
 */
namespace GalvaRen.Fluent.ViewModels.Wallets.Send;

public class SendSuccessViewModel : SuccessViewModel
{
	public SendSuccessViewModel() : base("Payment sent")
	{
	}
}
