using System.Collections.ObjectModel;
using GalvaRen.Wallets;
using ReactiveUI;

namespace GalvaRen.Fluent.ViewModels.Wallets.Labels;

/// <summary>
/// Labels being entered, offered the labels used before in the wallet, most used first.
/// </summary>
public class SuggestionLabelsViewModel : ViewModelBase
{
	private const int TopSuggestionCount = 3;

	private bool _isCurrentTextValid;
	private bool _forceAdd;

	public SuggestionLabelsViewModel(Wallet wallet, IEnumerable<string>? labels = null)
	{
		Labels = new ObservableCollection<string>(labels ?? []);
		Suggestions = wallet.GetKeys().SelectMany(k => k.Labels)
			.Concat(wallet.File.TransactionLabels.Values.SelectMany(l => l))
			.GroupBy(l => l)
			.OrderByDescending(g => g.Count())
			.Select(g => g.Key)
			.ToList();
		TopSuggestions = Suggestions.Take(TopSuggestionCount).ToList();
	}

	public ObservableCollection<string> Labels { get; }

	public IEnumerable<string> Suggestions { get; }

	public IEnumerable<string> TopSuggestions { get; }

	public bool IsCurrentTextValid
	{
		get => _isCurrentTextValid;
		set => this.RaiseAndSetIfChanged(ref _isCurrentTextValid, value);
	}

	/// <summary>
	/// Turned on and off again, it makes the box take the text being typed as a label.
	/// </summary>
	public bool ForceAdd
	{
		get => _forceAdd;
		set => this.RaiseAndSetIfChanged(ref _forceAdd, value);
	}
}
