/*
 * Maps a view model's type to a view type by name. A fixed table is tried first; otherwise the
 * ViewModels namespace part is swapped for Views and the trailing "Model" is dropped. Build then
 * creates the view through its parameterless constructor.
 */
using Avalonia.Controls;
using Avalonia.Controls.Templates;
using GalvaRen.Fluent.ViewModels;

namespace GalvaRen.Fluent;

/// <summary>
/// Shows view model GalvaRen.Fluent.ViewModels.X.FooViewModel with view GalvaRen.Fluent.Views.X.FooView.
/// </summary>
[StaticViewLocator]
public class ViewLocator : IDataTemplate
{
	/// <summary>
	/// The view models whose views the markup names otherwise.
	/// </summary>
	private static readonly Dictionary<string, string> Pairs = new()
	{
		["GalvaRen.Fluent.ViewModels.AddWallet.Create.NewWalletMultiShareOptionsViewModel"] = "GalvaRen.Fluent.Views.AddWallet.Create.MultiShareOptionsView",
		["GalvaRen.Fluent.Models.Wallets.WalletModel"] = "GalvaRen.Fluent.Views.Wallets.Home.Tiles.WalletBalanceTileView",
		["GalvaRen.Fluent.ViewModels.Wallets.Advanced.WalletInfo.WalletInfoViewModel"] = "GalvaRen.Fluent.Views.Wallets.Advanced.WalletInfoView",
	};

	public Control? Build(object? data)
	{
		var viewType = data is null ? null : FindViewType(data.GetType());
		// When no view type is found, a text block naming the data's type is shown instead.
		return viewType is null
			? new TextBlock { Text = $"No view for {data?.GetType().FullName}" }
			: (Control)Activator.CreateInstance(viewType)!;
	}

	/// <summary>
	/// Only ViewModelBase instances and the types in the table are claimed.
	/// </summary>
	public bool Match(object? data) => data is ViewModelBase || (data is not null && Pairs.ContainsKey(data.GetType().FullName!));

	public static Type? FindViewType(Type viewModelType)
	{
		var name = viewModelType.FullName!;
		if (!Pairs.TryGetValue(name, out var viewName))
		{
			viewName = name.Replace(".ViewModels.", ".Views.");
			// For example, GalvaRen.Fluent.ViewModels.AddWallet.AddWalletPageViewModel becomes
			// GalvaRen.Fluent.Views.AddWallet.AddWalletPageView.
			viewName = viewName.EndsWith("ViewModel", StringComparison.Ordinal) ? viewName[..^"Model".Length] : viewName;
		}

		// The search covers only the view model's own assembly, and gives null when no such type
		// exists there.
		return viewModelType.Assembly.GetType(viewName);
	}
}
