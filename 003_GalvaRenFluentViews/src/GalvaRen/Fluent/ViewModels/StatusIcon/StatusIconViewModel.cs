/*
 * Mirrors the backend connection state, received on the main thread, as IsConnected and a status
 * text.
 */
using System.Reactive.Linq;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.StatusIcon;

/// <summary>
/// The state of the connection to the Bitcoin backend.
/// </summary>
public class StatusIconViewModel : ViewModelBase
{
	private bool _isConnected;

	public StatusIconViewModel()
	{
		Services.BackendStatus.ObserveOn(RxApp.MainThreadScheduler).Subscribe(x => IsConnected = x);
	}

	public bool IsConnected
	{
		get => _isConnected;
		set
		{
			this.RaiseAndSetIfChanged(ref _isConnected, value);
			// StatusText is derived, so its change must be raised here by hand.
			this.RaisePropertyChanged(nameof(StatusText));
		}
	}

	public string StatusText => IsConnected ? "Connected to the Bitcoin backend" : "Not connected to the Bitcoin backend";
}
