/*
 * Keeps one subscription to the Trigger observable, replaces it whenever the property changes, and
 * disposes it on detach. Each value the observable pushes runs the trigger's Actions against the
 * attached control with a null parameter.
 */
using System.Reactive;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Xaml.Interactivity;

namespace GalvaRen.Fluent.Behaviors;

/// <summary>
/// Runs its actions each time the bound signal fires.
/// </summary>
public class OnSignalTriggerBehavior : Trigger<Control>
{
	public static readonly StyledProperty<IObservable<Unit>?> TriggerProperty = AvaloniaProperty.Register<OnSignalTriggerBehavior, IObservable<Unit>?>(nameof(Trigger));

	private IDisposable? _subscription;

	public IObservable<Unit>? Trigger
	{
		get => GetValue(TriggerProperty);
		set => SetValue(TriggerProperty, value);
	}

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == TriggerProperty)
		{
			// The old subscription is disposed first, so a replaced observable no longer fires the
			// actions.
			_subscription?.Dispose();
			_subscription = Trigger?.Subscribe(_ => Interaction.ExecuteActions(AssociatedObject, Actions, null));
		}
	}

	protected override void OnDetaching()
	{
		base.OnDetaching();
		_subscription?.Dispose();
	}
}
