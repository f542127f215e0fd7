/*
 * One row of the addresses awaiting payment. Its commands change the shared address key and save
 * the wallet after each change. The parent list is passed in for navigation and for rebuilding
 * after a hide.
 */
using System.Windows.Input;
using GalvaRen.Fluent.Models.Wallets;
using GalvaRen.Fluent.ViewModels.Dialogs;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using GalvaRen.Wallets;
using ReactiveUI;
using ScriptType = GalvaRen.Fluent.Models.Wallets.ScriptType;

namespace GalvaRen.Fluent.ViewModels.Wallets.Receive;

/// <summary>
/// A row of the list of addresses awaiting payment: show it, edit its labels or hide it.
/// </summary>
public class AddressViewModel : ViewModelBase
{
	private IReadOnlyList<string> _labels;

	public AddressViewModel(ReceiveAddressesViewModel list, Wallet wallet, AddressKey key)
	{
		Key = key;
		Address = wallet.GetAddress(key).ToString();
		ScriptType = ScriptType.From(key.ScriptType);
		_labels = key.Labels;

		ShowCommand = ReactiveCommand.Create(() => list.Navigate().To(new ReceiveAddressViewModel(wallet, key)));
		EditLabelsCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			var result = await list.NavigateDialogAsync(new AddressLabelEditViewModel(wallet, key));
			// Only a normal close with a non-null list is applied; a cancel leaves the key as it
			// was.
			if (result is { Kind: DialogResultKind.Normal, Result: { } labels })
			{
				key.Labels = labels.ToList();
				wallet.Save();
				// Setting Labels after the save lets the row show the new labels without
				// rebuilding the list.
				Labels = key.Labels;
			}
		});
		HideCommand = ReactiveCommand.CreateFromTask(async () =>
		{
			var result = await list.NavigateDialogAsync(new ConfirmHideAddressViewModel(key.Labels), NavigationTarget.CompactDialogScreen);
			if (result is { Kind: DialogResultKind.Normal, Result: true })
			{
				key.IsHidden = true;
				wallet.Save();
				// Hiding removes the row, so the list is rebuilt from the wallet's keys rather
				// than this row being updated.
				list.Refresh();
			}
		});
	}

	public AddressKey Key { get; }

	public string Address { get; }

	public ScriptType ScriptType { get; }

	public IReadOnlyList<string> Labels
	{
		get => _labels;
		private set => this.RaiseAndSetIfChanged(ref _labels, value);
	}

	public ICommand ShowCommand { get; }

	public ICommand EditLabelsCommand { get; }

	public ICommand HideCommand { get; }
}
