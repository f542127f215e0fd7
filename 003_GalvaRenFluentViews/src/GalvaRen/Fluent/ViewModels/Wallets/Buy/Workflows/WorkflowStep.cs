using System.Reactive;
using System.Reactive.Subjects;
using GalvaRen.Stubs.Buy;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Buy.Workflows;

/// <summary>
/// The input for the concierge's current question: checks the answer, then hands it to the order.
/// </summary>
public abstract class WorkflowStep : ViewModelBase
{
	private readonly Subject<Unit> _sent = new();
	private bool _isBusy;
	private string? _errorMessage;

	protected WorkflowStep(string watermark, string caption = "Send")
	{
		Watermark = watermark;
		Caption = caption;
		SendCommand = ReactiveCommand.CreateFromTask(SendAsync);
	}

	public string Watermark { get; }

	public string Caption { get; }

	public bool IsBusy
	{
		get => _isBusy;
		set => this.RaiseAndSetIfChanged(ref _isBusy, value);
	}

	/// <summary>
	/// Why the last answer was refused, by this step's check or by the concierge.
	/// </summary>
	public string? ErrorMessage
	{
		get => _errorMessage;
		private set => this.RaiseAndSetIfChanged(ref _errorMessage, value);
	}

	public ReactiveCommand<Unit, Unit> SendCommand { get; }

	/// <summary>
	/// Fires after each send, accepted or not.
	/// </summary>
	public IObservable<Unit> Sent => _sent;

	/// <summary>
	/// The answer as the user's message and as the concierge gets it; empty for none.
	/// </summary>
	public abstract string Answer { get; }

	internal Func<WorkflowStep, Task>? OnSend { get; set; }

	protected virtual string? Validate() => null;

	private async Task SendAsync()
	{
		ErrorMessage = Validate();
		try
		{
			if (ErrorMessage is null && OnSend is { } onSend)
			{
				IsBusy = true;
				await onSend(this);
			}
		}
		catch (Exception ex) when (ex is ConciergeRefusedException or InvalidOperationException or NBitcoin.NotEnoughFundsException)
		{
			ErrorMessage = ex.Message;
		}
		finally
		{
			IsBusy = false;
			_sent.OnNext(Unit.Default);
		}
	}
}

public abstract class WorkflowStep<T>(string watermark, string caption = "Send") : WorkflowStep(watermark, caption)
{
	private T _value = default!;

	public T Value
	{
		get => _value;
		set => this.RaiseAndSetIfChanged(ref _value, value);
	}
}
