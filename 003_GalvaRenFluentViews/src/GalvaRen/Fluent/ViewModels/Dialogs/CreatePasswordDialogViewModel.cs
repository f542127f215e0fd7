/*
 * Takes a password and its confirmation, and closes with the password only when both are equal. A
 * mismatch puts an error on the confirmation field, and the next edit of either field clears it.
 */
using System.Reactive.Linq;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Dialogs;

/// <summary>
/// Asks for the wallet's password twice; the two entries must match.
/// </summary>
public class CreatePasswordDialogViewModel : DialogViewModelBase<string>
{
	private string _password = "";
	private string _confirmPassword = "";

	public CreatePasswordDialogViewModel()
	{
		Title = "Add a Password";
		Caption = "The password protects the wallet's keys on this computer and is needed, with the backup, to recover the wallet.";
		EnableBack = true;
		EnableCancel = true;
		// Skip(1) drops the value emitted at subscription, so only real edits clear the error.
		this.WhenAnyValue(x => x.Password, x => x.ConfirmPassword).Skip(1).Subscribe(_ => SetError(nameof(ConfirmPassword), null));
		NextCommand = ReactiveCommand.Create(() =>
		{
			// This is an ordinal comparison; two empty entries are equal and pass.
			if (Password != ConfirmPassword)
			{
				SetError(nameof(ConfirmPassword), "The passwords don't match.");
				return;
			}

			Close(DialogResultKind.Normal, Password);
		});
	}

	public string Password
	{
		get => _password;
		set => this.RaiseAndSetIfChanged(ref _password, value);
	}

	public string ConfirmPassword
	{
		get => _confirmPassword;
		set => this.RaiseAndSetIfChanged(ref _confirmPassword, value);
	}
}
