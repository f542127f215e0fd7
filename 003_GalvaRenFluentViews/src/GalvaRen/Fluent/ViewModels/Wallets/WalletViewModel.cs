using System.Reactive.Linq;

namespace GalvaRen.Fluent.ViewModels.Wallets;

/// <summary>
/// A wallet as the shell shows it: its name in the nav bar and its coinjoin state.
/// </summary>
public class WalletViewModel : ViewModelBase
{
	public WalletViewModel(string name)
	{
		Name = name;
	}

	public string Name { get; }

	public CoinJoinStateViewModel CoinJoinStateViewModel { get; } = new();

	public IObservable<bool> IsMusicBoxVisible { get; } = Observable.Return(false);
}
