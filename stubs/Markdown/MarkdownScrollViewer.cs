// Stands in for MarkdownScrollViewer of the Markdown.Avalonia package (no release of it fits Avalonia 11 here):
// renders its Markdown with Markdig into plain Avalonia controls.
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Documents;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Metadata;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using MdInline = Markdig.Syntax.Inlines.Inline;

[assembly: XmlnsDefinition("https://github.com/whistyun/Markdown.Avalonia", "GalvaRen.Stubs.Markdown")]

namespace GalvaRen.Stubs.Markdown;

/// <summary>
/// Shows Markdown as headings (TextBlocks with the classes Heading1..Heading6), paragraphs, bulleted or
/// numbered lists, quotes and code blocks, with emphasis, inline code and link text inside them.
/// </summary>
public class MarkdownScrollViewer : ScrollViewer
{
	public static readonly StyledProperty<string?> MarkdownProperty = AvaloniaProperty.Register<MarkdownScrollViewer, string?>(nameof(Markdown));

	private static readonly FontFamily Monospace = new("DejaVu Sans Mono, Consolas, Menlo, monospace");

	protected override Type StyleKeyOverride => typeof(ScrollViewer);

	public string? Markdown
	{
		get => GetValue(MarkdownProperty);
		set => SetValue(MarkdownProperty, value);
	}

	protected override void OnPropertyChanged(AvaloniaPropertyChangedEventArgs change)
	{
		base.OnPropertyChanged(change);
		if (change.Property == MarkdownProperty)
		{
			Content = Render(Markdig.Markdown.Parse(Markdown ?? ""));
		}
	}

	private static StackPanel Render(ContainerBlock container)
	{
		var panel = new StackPanel { Spacing = 8 };
		foreach (var block in container)
		{
			if (Render(block) is { } control)
			{
				panel.Children.Add(control);
			}
		}
		return panel;
	}

	private static Control? Render(Block block) => block switch
	{
		HeadingBlock heading => Text(heading.Inline, $"Heading{heading.Level}"),
		ParagraphBlock paragraph => Text(paragraph.Inline),
		ListBlock list => RenderList(list),
		QuoteBlock quote => new Border
		{
			BorderBrush = Brushes.Gray,
			BorderThickness = new Thickness(3, 0, 0, 0),
			Padding = new Thickness(10, 0, 0, 0),
			Child = Render(quote)
		},
		CodeBlock code => new TextBlock { Text = code.Lines.ToString(), FontFamily = Monospace },
		ThematicBreakBlock => new Separator(),
		ContainerBlock other => Render(other),
		_ => null
	};

	private static StackPanel RenderList(ListBlock list)
	{
		var panel = new StackPanel { Spacing = 4 };
		var number = int.TryParse(list.OrderedStart, out var start) ? start : 1;
		foreach (var item in list.OfType<ListItemBlock>())
		{
			var marker = new TextBlock { Text = list.IsOrdered ? $"{number++}." : "•", Width = 20 };
			var row = new DockPanel();
			DockPanel.SetDock(marker, Dock.Left);
			row.Children.Add(marker);
			row.Children.Add(Render(item));
			panel.Children.Add(row);
		}
		return panel;
	}

	private static TextBlock Text(ContainerInline? inlines, string? styleClass = null)
	{
		var text = new TextBlock { TextWrapping = TextWrapping.Wrap, VerticalAlignment = VerticalAlignment.Top };
		if (styleClass is not null)
		{
			text.Classes.Add(styleClass);
		}
		if (inlines is not null)
		{
			text.Inlines!.AddRange(inlines.Select(Convert).OfType<Avalonia.Controls.Documents.Inline>());
		}
		return text;
	}

	private static Avalonia.Controls.Documents.Inline? Convert(MdInline inline)
	{
		switch (inline)
		{
			case LiteralInline literal:
				return new Run(literal.Content.ToString());
			case CodeInline code:
				return new Run(code.Content) { FontFamily = Monospace };
			case LineBreakInline lineBreak:
				return lineBreak.IsHard ? new LineBreak() : new Run(" ");
			case HtmlEntityInline entity:
				return new Run(entity.Transcoded.ToString());
			case AutolinkInline link:
				return new Underline { Inlines = { new Run(link.Url) } };
			case ContainerInline container:
				// Links and images both become underlined text only, with nothing to click or load
				// here. Markdown.Avalonia makes links clickable and shows images.
				Span span = container switch
				{
					EmphasisInline { DelimiterChar: '*' or '_', DelimiterCount: >= 2 } => new Bold(),
					EmphasisInline { DelimiterChar: '*' or '_' } => new Italic(),
					LinkInline => new Underline(),
					_ => new Span()
				};
				span.Inlines.AddRange(container.Select(Convert).OfType<Avalonia.Controls.Documents.Inline>());
				return span;
			default:
				return null;
		}
	}
}
