/*
 * Renders a boolean module grid, indexed row then column, scaled to the smaller side of the
 * control's bounds. Setting Matrix both remeasures and redraws, and the natural size is ten pixels
 * per module. SaveCommand asks the top-level window's storage provider for a file, then rebuilds
 * the grid at that fixed scale into a bitmap and writes it as PNG. It does nothing without a grid,
 * a storage provider or a chosen file.
 */
using System.Reactive;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using ReactiveUI;

namespace GalvaRen.Fluent.Controls;

/// <summary>
/// Draws a QR code from its modules (true = dark) on white; SaveCommand saves it as a PNG file the
/// user picks, named after its parameter.
/// </summary>
public class QrCode : Control
{
	public static readonly StyledProperty<bool[,]?> MatrixProperty = AvaloniaProperty.Register<QrCode, bool[,]?>(nameof(Matrix));

	private const int PixelsPerModule = 10;

	static QrCode()
	{
		AffectsRender<QrCode>(MatrixProperty);
		AffectsMeasure<QrCode>(MatrixProperty);
	}

	public QrCode()
	{
		SaveCommand = ReactiveCommand.CreateFromTask<string?>(SaveAsync);
	}

	public bool[,]? Matrix { get => GetValue(MatrixProperty); set => SetValue(MatrixProperty, value); }

	public ReactiveCommand<string?, Unit> SaveCommand { get; }

	public override void Render(DrawingContext context)
	{
		if (Matrix is not { } matrix)
		{
			return;
		}

		var size = Math.Min(Bounds.Width, Bounds.Height);
		// Module side comes from the row count alone, so the grid is drawn as if square: 250
		// pixels over 25 rows gives 10 per module.
		var module = size / matrix.GetLength(0);
		context.FillRectangle(Brushes.White, new Rect(0, 0, size, size));
		for (var y = 0; y < matrix.GetLength(0); y++)
		{
			for (var x = 0; x < matrix.GetLength(1); x++)
			{
				if (matrix[y, x])
				{
					context.FillRectangle(Brushes.Black, new Rect(x * module, y * module, module, module));
				}
			}
		}
	}

	protected override Size MeasureOverride(Size availableSize)
	{
		// A null Matrix measures as zero. With 25 rows the natural side is 250; an available 200
		// by 300 shrinks it to 200.
		var natural = (Matrix?.GetLength(0) ?? 0) * PixelsPerModule;
		var size = Math.Min(Math.Min(availableSize.Width, availableSize.Height), natural);
		return new Size(size, size);
	}

	private async Task SaveAsync(string? name)
	{
		if (Matrix is not { } matrix || TopLevel.GetTopLevel(this)?.StorageProvider is not { } storage)
		{
			return;
		}

		// A null parameter suggests QrCode.png; a cancelled picker returns null and nothing is
		// saved.
		var file = await storage.SaveFilePickerAsync(new FilePickerSaveOptions
		{
			Title = "Save QR Code",
			SuggestedFileName = $"{name ?? "QrCode"}.png",
			DefaultExtension = "png",
			FileTypeChoices = [FilePickerFileTypes.ImagePng],
		});
		if (file is null)
		{
			return;
		}

		await using var stream = await file.OpenWriteAsync();
		ToBitmap(matrix).Save(stream);
	}

	private static WriteableBitmap ToBitmap(bool[,] matrix)
	{
		var side = matrix.GetLength(0) * PixelsPerModule;
		var bitmap = new WriteableBitmap(new PixelSize(side, side), new Vector(96, 96), PixelFormat.Bgra8888, AlphaFormat.Opaque);
		using var buffer = bitmap.Lock();
		var pixels = new int[side * side];
		for (var i = 0; i < pixels.Length; i++)
		{
			// Each pixel maps back to its module by dividing its row and column by ten: with side
			// 210, pixel 425 is row 2, column 5, so module [0, 0]. In Bgra8888 the dark value is
			// opaque black and -1 is opaque white.
			pixels[i] = matrix[i / side / PixelsPerModule, i % side / PixelsPerModule] ? unchecked((int)0xFF000000) : -1;
		}

		for (var row = 0; row < side; row++)
		{
			// Copied row by row because the locked buffer's RowBytes may be longer than side times
			// four bytes.
			Marshal.Copy(pixels, row * side, buffer.Address + row * buffer.RowBytes, side);
		}

		return bitmap;
	}
}
