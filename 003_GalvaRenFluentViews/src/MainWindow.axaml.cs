/*
 * Main window that loads its markup on construction and, on each F8 press, steps the renderer's
 * debug overlays through a fixed sequence.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Markup.Xaml;
using Avalonia.Rendering;

namespace GalvaRen.Fluent.Views;

public class MainWindow : Window
{
	public MainWindow()
	{
		InitializeComponent();
		KeyDown += KeyDownHandler;
	}

	private void KeyDownHandler(object? sender, KeyEventArgs e)
	{
		// Other keys fall through untouched, and e.Handled is never set.
		if (e.Key == Key.F8)
		{
			// Sequence: None, then Fps, then the layout graph, render graph and dirty rectangles
			// added one per press; once all are on, the next press clears them.
			if (RendererDiagnostics.DebugOverlays == RendererDebugOverlays.None)
			{
				RendererDiagnostics.DebugOverlays = RendererDebugOverlays.Fps;
			}
			else if (!RendererDiagnostics.DebugOverlays.HasFlag(RendererDebugOverlays.LayoutTimeGraph))
			{
				RendererDiagnostics.DebugOverlays = RendererDiagnostics.DebugOverlays | RendererDebugOverlays.LayoutTimeGraph;
			}
			else if (!RendererDiagnostics.DebugOverlays.HasFlag(RendererDebugOverlays.RenderTimeGraph))
			{
				RendererDiagnostics.DebugOverlays = RendererDiagnostics.DebugOverlays | RendererDebugOverlays.RenderTimeGraph;
			}
			else if (!RendererDiagnostics.DebugOverlays.HasFlag(RendererDebugOverlays.DirtyRects))
			{
				RendererDiagnostics.DebugOverlays = RendererDiagnostics.DebugOverlays | RendererDebugOverlays.DirtyRects;
			}
			else
			{
				RendererDiagnostics.DebugOverlays = RendererDebugOverlays.None;
			}
		}
	}

	private void InitializeComponent()
	{
		AvaloniaXamlLoader.Load(this);
	}
}
