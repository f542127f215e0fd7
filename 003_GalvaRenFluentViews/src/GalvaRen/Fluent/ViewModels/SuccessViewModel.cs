using System.Reactive.Concurrency;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels;

/// <summary>
/// The done page: it closes its stack on Escape, a click beside it, or by itself after a few seconds.
/// </summary>
public class SuccessViewModel : RoutableViewModel
{
	public SuccessViewModel(string title = "Success")
	{
		Title = title;
		EnableCancel = true;
	}

	public static TimeSpan CloseAfter { get; set; } = TimeSpan.FromSeconds(3);

	public override void OnNavigatedTo(bool isInHistory)
	{
		base.OnNavigatedTo(isInHistory);
		RxApp.MainThreadScheduler.Schedule(CloseAfter, () =>
		{
			if (Navigate().CurrentPage == this)
			{
				Navigate().Clear();
			}
		});
	}
}
