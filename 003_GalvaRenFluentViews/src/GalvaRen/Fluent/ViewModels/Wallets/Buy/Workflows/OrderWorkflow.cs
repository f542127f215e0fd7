using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Buy.Workflows;

/// <summary>
/// Where an order's conversation stands: the step that takes the next answer.
/// </summary>
public class OrderWorkflow : ReactiveObject
{
	private WorkflowStep _currentStep;

	public OrderWorkflow(WorkflowStep currentStep)
	{
		_currentStep = currentStep;
	}

	public WorkflowStep CurrentStep
	{
		get => _currentStep;
		set
		{
			this.RaiseAndSetIfChanged(ref _currentStep, value);
			this.RaisePropertyChanged(nameof(IsCompleted));
		}
	}

	public bool IsCompleted => CurrentStep is OrderFinishedMessage;
}
