/*
 * Builds its template in code. A panel holds a content presenter bound to Content and
 * ContentTemplate, and a second presenter bound to Adornment, which the panel draws on top because
 * it comes later among the children.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// Content with a second control (the adornment) laid over it.
/// </summary>
public class AdorningContentControl : ContentControl
{
	public static readonly StyledProperty<Control?> AdornmentProperty = AvaloniaProperty.Register<AdorningContentControl, Control?>(nameof(Adornment));

	public AdorningContentControl()
	{
		Template = new FuncControlTemplate<AdorningContentControl>((control, scope) => new Panel
		{
			Children =
			{
				new ContentPresenter
				{
					// Registering the name in the template scope lets code that looks up
					// PART_ContentPresenter find this presenter.
					Name = "PART_ContentPresenter",
					[~ContentPresenter.ContentProperty] = control[~ContentProperty],
					[~ContentPresenter.ContentTemplateProperty] = control[~ContentTemplateProperty],
				}.RegisterInNameScope(scope),
				new ContentPresenter { [~ContentPresenter.ContentProperty] = control[~AdornmentProperty] },
			}
		});
	}

	public Control? Adornment { get => GetValue(AdornmentProperty); set => SetValue(AdornmentProperty, value); }
}
