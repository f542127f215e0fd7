using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Avalonia.Markup.Xaml.Templates;
using Avalonia.Metadata;

namespace GalvaRen.Fluent.ViewModels.SearchBar.Settings;

/// <summary>
/// Picks the template for a setting wrapper by the type of its Value.
/// </summary>
public class SettingSelector : IDataTemplate
{
	[Content]
	public List<DataTemplate> Templates { get; } = [];

	public Control? Build(object? param) => Find(param)?.Build(param);

	public bool Match(object? data) => Find(data) is not null;

	private DataTemplate? Find(object? data) =>
		data?.GetType().GetProperty("Value")?.GetValue(data) is { } value
			? Templates.FirstOrDefault(t => t.DataType?.IsInstanceOfType(value) == true)
			: null;
}
