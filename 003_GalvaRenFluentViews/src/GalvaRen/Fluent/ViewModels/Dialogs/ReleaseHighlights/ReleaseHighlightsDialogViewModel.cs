using System.Reactive;
using GalvaRen.Fluent.ViewModels.Dialogs.Base;
using GalvaRen.Fluent.ViewModels.Navigation;
using ReactiveUI;
using ReleaseHighlightsModel = GalvaRen.Fluent.Models.ReleaseHighlights;

namespace GalvaRen.Fluent.ViewModels.Dialogs.ReleaseHighlights;

/// <summary>
/// The release notes of this version; "Great!" closes them.
/// </summary>
public class ReleaseHighlightsDialogViewModel : DialogViewModelBase<Unit>
{
	public ReleaseHighlightsDialogViewModel(ReleaseHighlightsModel releaseHighlights)
	{
		ReleaseHighlights = releaseHighlights;
		Title = releaseHighlights.Title;
		NextCommand = ReactiveCommand.Create(() => Close());
	}

	public ReleaseHighlightsModel ReleaseHighlights { get; }

	/// <summary>
	/// Opens the highlights at the first start of a version the user has not seen them for.
	/// </summary>
	public static void ShowOnNewVersion()
	{
		var uiConfig = Services.UiConfig;
		if (uiConfig.LastSeenReleaseHighlights == ReleaseHighlightsModel.CurrentVersion)
		{
			return;
		}

		uiConfig.LastSeenReleaseHighlights = ReleaseHighlightsModel.CurrentVersion;
		uiConfig.Save();
		NavigateTo(new ReleaseHighlightsDialogViewModel(ReleaseHighlightsModel.Load()), NavigationTarget.DialogScreen);
	}
}
