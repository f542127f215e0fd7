namespace GalvaRen.Fluent.ViewModels.Wallets;

public class CoinJoinStateViewModel : ViewModelBase
{
	public bool IsInCriticalPhase { get; }

	public bool IsAutoWaiting { get; }
}
