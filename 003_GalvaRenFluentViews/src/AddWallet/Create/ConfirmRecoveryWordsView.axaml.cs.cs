using Avalonia.Controls;

namespace GalvaRen.Fluent.Views.AddWallet.Create;

public partial class ConfirmRecoveryWordsView : UserControl
{
	public ConfirmRecoveryWordsView()
	{
		// Loads the paired markup; without this call the control shows nothing.
		InitializeComponent();
	}
}
