/*
 * Mirrors a coinjoin client's state into flags for the controls; the commands do nothing until
 * Open attaches a client. Update copies the state on Open and on each StateChanged, moved onto the
 * UI thread. Running means active but not auto-waiting; Play is enabled when not running, Pause
 * when running, Stop when running, paused or auto-waiting.
 */
using System.Reactive.Concurrency;
using System.Reactive.Linq;
using System.Windows.Input;
using GalvaRen.CoinJoin;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets;

/// <summary>
/// The wallet's coinjoin as the music controls and the wave show it; play, pause and stop drive the client.
/// </summary>
public class CoinJoinStateViewModel : ViewModelBase
{
	private CoinJoinClient? _client;
	private bool _isInCriticalPhase;
	private bool _isAutoWaiting;
	private bool _isRunning;
	private bool _isPaused;
	private string _statusText = "Coinjoin is stopped";

	public CoinJoinStateViewModel()
	{
		PlayCommand = ReactiveCommand.Create(() => _client?.Start(), this.WhenAnyValue(x => x.IsRunning).Select(running => !running));
		PauseCommand = ReactiveCommand.Create(() => _client?.Pause(), this.WhenAnyValue(x => x.IsRunning));
		StopCommand = ReactiveCommand.Create(() => _client?.Stop(), this.WhenAnyValue(x => x.IsRunning, x => x.IsPaused, x => x.IsAutoWaiting, (r, p, a) => r || p || a));
	}

	public CoinJoinClient? Client => _client;

	public bool IsInCriticalPhase
	{
		get => _isInCriticalPhase;
		private set => this.RaiseAndSetIfChanged(ref _isInCriticalPhase, value);
	}

	public bool IsAutoWaiting
	{
		get => _isAutoWaiting;
		private set => this.RaiseAndSetIfChanged(ref _isAutoWaiting, value);
	}

	public bool IsRunning
	{
		get => _isRunning;
		private set => this.RaiseAndSetIfChanged(ref _isRunning, value);
	}

	public bool IsPaused
	{
		get => _isPaused;
		private set => this.RaiseAndSetIfChanged(ref _isPaused, value);
	}

	public string StatusText
	{
		get => _statusText;
		private set => this.RaiseAndSetIfChanged(ref _statusText, value);
	}

	public ICommand PlayCommand { get; }

	public ICommand PauseCommand { get; }

	public ICommand StopCommand { get; }

	public void Open(CoinJoinClient client)
	{
		_client = client;
		// The event can come from a non-UI thread, so Update is scheduled on the main thread.
		client.StateChanged += (_, _) => RxApp.MainThreadScheduler.Schedule(Update);
		Update();
	}

	private void Update()
	{
		if (_client is not { } client)
		{
			// Before Open there is nothing to read.
			return;
		}

		IsInCriticalPhase = client.IsInCriticalPhase;
		IsAutoWaiting = client.IsAutoWaiting;
		// An auto-waiting client counts as not running, so Play stays enabled and Stop is enabled
		// through IsAutoWaiting.
		IsRunning = client.IsActive && !client.IsAutoWaiting;
		IsPaused = client.Status == CoinJoinStatus.Paused;
		// While auto-waiting, the client's own status text is replaced.
		StatusText = client.IsAutoWaiting ? "Coinjoin will start shortly" : client.StatusText;
	}
}
