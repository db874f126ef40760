/*
 * Draws DWG symbols and borders onto GDI+ bitmaps through CadLib, then checks pixel darkness where
 * the geometry should or should not land. Each input drawing is written first with
 * TemplateTests.Make. Dark probes a small square of pixels around a point. PreviewPixelsPerUnit
 * measures the scale of print-preview mode (printType 2), so world positions can be turned into
 * the pixels being checked.
 */
using System.Collections.Generic;
using System.Drawing;
using cadlibwrapper;
using Xunit;

public class DrawingTests
{
	/// <summary>Whether the pixel at (x, y) times pixelsPerUnit, or one within reach of it, is dark.</summary>
	private static bool Dark(Bitmap bitmap, double x, double y, double pixelsPerUnit = 1, int reach = 1)
	{
		// Scans a (2·reach+1)-pixel square, 3×3 for reach 1, and counts brightness below 0.7 as
		// dark. GetPixel throws outside the bitmap, so the scaled point must lie at least reach
		// pixels inside it.
		for (int i = -reach; i <= reach; i++)
			for (int j = -reach; j <= reach; j++)
				if (bitmap.GetPixel((int)(x * pixelsPerUnit) + i, (int)(y * pixelsPerUnit) + j).GetBrightness() < 0.7)
					return true;
		return false;
	}

	/// <summary>Pixels per world unit of the print preview's page settings, measured, since GDI+ and
	/// libgdiplus differ.</summary>
	private static double PreviewPixelsPerUnit()
	{
		// Fills a 1000-unit square under the preview's page unit and scale, then counts dark
		// pixels along the top row. n / 1000 is pixels per unit; the 4000-pixel width caps the
		// result at 4.
		using (Bitmap bitmap = new Bitmap(4000, 1))
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			g.Clear(Color.White);
			g.PageUnit = GraphicsUnit.Millimeter;
			g.PageScale = 0.0423728813f;
			g.FillRectangle(Brushes.Black, 0, 0, 1000, 1000);
			int n = 0;
			while (n < 4000 && bitmap.GetPixel(n, 0).GetBrightness() < 0.5)
				n++;
			return n / 1000.0;
		}
	}

	[Fact]
	public void SymbolIsDrawnCentredOnEachPoint()
	{
		// A cross with arms from -1 to 1 on each axis, centred on the origin.
		string cross = TemplateTests.Make("cross.dwg", cad =>
		{
			cad.WriteLineFunc("0", 0, "CONTINUOUS", 1, -1, 0, 0, 1, 0, 0);
			cad.WriteLineFunc("0", 0, "CONTINUOUS", 1, 0, -1, 0, 0, 1, 0);
		});
		// Only printType 2 uses the measured preview scale; types 0 and 1 work with f = 1.
		for (int printType = 0; printType <= 2; printType++)
			using (Bitmap bitmap = new Bitmap(120, 120))
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				g.Clear(Color.White);
				double f = printType == 2 ? PreviewPixelsPerUnit() : 1;
				// Turns a pixel position into world units, so x[i] * f lands back on about that
				// pixel.
				System.Func<double, int> unit = px => (int)System.Math.Round(px / f);
				// A cross, the same turned by 45 degrees, one under a unit (a tick) and one too large.
				List<int> x = new List<int> { unit(30), unit(80), unit(100), unit(50) };
				List<int> y = new List<int> { unit(30), unit(30), unit(100), unit(90) };
				Assert.True(new CadLib().DrawSymbolFunc(cross, g, x, y, new List<double> { 12 / f, 12 / f, 0.2, 4000 },
					new List<double> { 0, System.Math.PI / 4, 0, 0 }, printType));
				// The plain cross's arm reaches 6 pixels right of its point, while the spot 6
				// right and 6 down stays light.
				Assert.True(Dark(bitmap, x[0] * f + 6, y[0] * f));
				Assert.False(Dark(bitmap, x[0] * f + 6, y[0] * f + 6));
				// Turned by π/4, an arm passes 5 pixels right and 5 pixels off in y, while the
				// spot 6 pixels straight right stays light.
				Assert.True(Dark(bitmap, x[1] * f + 5, y[1] * f + 5));
				Assert.False(Dark(bitmap, x[1] * f + 6, y[1] * f));
				// These two positions are in world units and are scaled by f inside Dark. Size 0.2
				// still leaves a mark, and size 4000 leaves its point light.
				Assert.True(Dark(bitmap, x[2], y[2], f));
				Assert.False(Dark(bitmap, x[3], y[3], f));
			}
		// A file that does not exist gives false even with empty lists.
		using (Bitmap bitmap = new Bitmap(10, 10))
		using (Graphics g = Graphics.FromImage(bitmap))
			Assert.False(new CadLib().DrawSymbolFunc("missing.dwg", g, new List<int>(), new List<int>(), new List<double>(), new List<double>(), 0));
	}

	[Fact]
	public void SymbolFileFillsTheVisibleAreaUpright()
	{
		string file = TemplateTests.Make("upright.dwg", cad =>
		{
			cad.WriteLineFunc("0", 0, "CONTINUOUS", 1, 0, 0, 0, 0, 20, 0);
			cad.WriteLineFunc("0", 0, "CONTINUOUS", 1, 0, 15, 0, 10, 15, 0);
		});
		// The ref arguments receive the drawing's extents in world units, compared at the end.
		double xl = 0, yl = 0, xr = 0, yr = 0;
		using (Bitmap bitmap = new Bitmap(100, 100))
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			g.Clear(Color.White);
			// This overload takes a device-context handle. The handle is released before the
			// bitmap is read.
			System.IntPtr hdc = g.GetHdc();
			Assert.True(new CadLib().DrawSymbolFunc(file, hdc, 100, 100, ref xl, ref yl, ref xr, ref yr));
			g.ReleaseHdc(hdc);
			// The drawing spans 20 units across 100 pixels, 5 per unit. The cross-bar at y = 15
			// lands on pixel row 100 − 75 = 25, and row 75 stays light, which proves the drawing
			// is upright.
			Assert.True(Dark(bitmap, 50, 25));
			Assert.False(Dark(bitmap, 50, 75));
		}
		Assert.Equal(new[] { 0, 0, 10, 20.0 }, new[] { xl, yl, xr, yr });
	}

	[Fact]
	public void BorderIsFittedToThePageWithItsNorthArrowsTurned()
	{
		string border = TemplateTests.Make("frame.dwg", cad =>
		{
			cad.WriteStartBlock("NORTHARROW");
			cad.WriteLineFunc("0", 0, "CONTINUOUS", 1, 0, 0, 0, 0, 4, 0);
			cad.WriteEndBlock();
			cad.WriteSymbolFunc("NORTHARROW", "0", 10, 10, 0, 1, 90);
			cad.WriteSymbolFunc("NORTHARROW", "0", 30, 10, 0, 1, 90);
			cad.WritePolyline2DFunc("0", 0, "CONTINUOUS", 1, new List<double> { 0, 40, 40, 0, 0 }, new List<double> { 0, 0, 20, 20, 0 }, new List<double> { 0, 0, 0, 0, 0 });
			cad.WriteLineFunc("0", 0, "CONTINUOUS", 1, 0, 15, 0, 40, 15, 0);
			cad.WriteTextFunc("0", 0, 0, 1, "STANDARD", "x", 2, 0, 2, 2, 0);
		});
		// Receive the pixel size the border is fitted to: the 40×20 frame at 5 pixels per unit is
		// 200×100 within the 200×120 bitmap.
		int width = 0, height = 0;
		using (Bitmap bitmap = new Bitmap(200, 120))
		using (Graphics g = Graphics.FromImage(bitmap))
		{
			g.Clear(Color.White);
			System.IntPtr hdc = g.GetHdc();
			Assert.True(new CadLib().DrawBorderFunc(border, ref width, ref height, hdc, new List<string> { "X" }, new List<string> { "WWWWWWWW" }, 0, false));
			g.ReleaseHdc(hdc);
			Assert.True(Dark(bitmap, 100, 25));
			Assert.False(Dark(bitmap, 100, 75));
			// Each north arrow sits at pixel (50, 50) or (150, 50). A 4-unit arrow pointing up
			// would darken (150, 40). Instead the turned arrows darken the row to the right, at x
			// 60 and x 160.
			Assert.True(Dark(bitmap, 60, 50));
			Assert.True(Dark(bitmap, 160, 50));
			Assert.False(Dark(bitmap, 150, 40));
			// The field's long text reaches far beyond where its one letter would end.
			Assert.True(Dark(bitmap, 75, 84, 1, 10));
		}
		Assert.Equal(new[] { 200, 100 }, new[] { width, height });
	}
}
