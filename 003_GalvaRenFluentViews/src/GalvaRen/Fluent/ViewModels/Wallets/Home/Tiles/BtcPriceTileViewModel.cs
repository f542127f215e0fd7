/*
 * Shows the BTC price in USD from the exchange-rate stream, moving each update to the UI thread
 * before setting the property.
 */
using System.Reactive.Linq;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Home.Tiles;

public class BtcPriceTileViewModel : ViewModelBase
{
	private decimal _usdPerBtc;

	public BtcPriceTileViewModel()
	{
		Services.UsdExchangeRate.ObserveOn(RxApp.MainThreadScheduler).Subscribe(rate => UsdPerBtc = rate);
	}

	public decimal UsdPerBtc
	{
		get => _usdPerBtc;
		private set => this.RaiseAndSetIfChanged(ref _usdPerBtc, value);
	}
}
