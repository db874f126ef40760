/*
 * Runs the CadLib wrapper from the command line in one of three modes chosen by the arguments, and
 * returns the process exit code. "write" starts a drawing at the given path, adds a layout and one
 * layer, puts a point, a line, an arc, a 2D polyline and a text on that layer, and ends with
 * WriteDrawingEnd. "read" calls ReadDrawing on an instance and then prints every layer and entity.
 * It does this through CadLib's static count and data accessors, with each loop indexing from 0 up
 * to its count. "draw" renders a drawing into a 400 by 400 bitmap through a GDI device context,
 * saves it as PNG and prints the extents.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using cadlibwrapper;

/// <summary>Uses CadLib as the host does: write, read or draw a drawing.</summary>
public static class Program
{
	public static int Main(string[] args)
	{
		CadLib cad = new CadLib();
		// The argument count must match exactly, so "write" with a missing or extra path falls
		// through to the usage message and exit code 2.
		if (args.Length == 2 && args[0] == "write")
		{
			cad.WriteDrawing(args[1], 0, 0, 0);
			cad.WriteLayout(true, 0, 0, 0);
			cad.WriteLayerFunc("SURVEY", 0xFF, "CONTINUOUS");
			cad.WritePointFunc("SURVEY", 0xFF, 10, 10, 100);
			cad.WriteLineFunc("SURVEY", 0xFF0000, "CONTINUOUS", 1, 0, 0, 0, 40, 0, 0);
			cad.WriteArcFunc("SURVEY", 0xFF00, 0, 30, 20, 20, 20, 20, 30);
			cad.WritePolyline2DFunc("SURVEY", 0x808080, "CONTINUOUS", 1, new List<double> { 0, 40, 40, 0 }, new List<double> { 0, 0, 40, 40 }, new List<double> { 0, 0, 0, 0 });
			cad.WriteTextFunc("SURVEY", 0xFF, 0, 1, "STANDARD", "#ST1", 2, 0, 5, 30, 0);
			// The bool from WriteDrawingEnd becomes the exit code: true gives 0 and false gives 1.
			return cad.WriteDrawingEnd() ? 0 : 1;
		}
		// ReadDrawing runs only when the first two tests pass. If it returns false, the draw test
		// fails because the count is 2, so a failed read prints the usage and returns 2, not 1.
		if (args.Length == 2 && args[0] == "read" && cad.ReadDrawing(args[1]))
		{
			// One set of locals is reused by every loop below, and passing by ref needs them
			// definitely assigned, hence the initial values.
			string layer = null, text = null;
			double x = 0, y = 0, z = 0, x1 = 0, y1 = 0, z1 = 0, x2 = 0, y2 = 0, z2 = 0, x3 = 0, y3 = 0, z3 = 0, a = 0, b = 0;
			bool closed = false;
			for (int i = 0; i < CadLib.numberLayers(); i++)
				Console.WriteLine("layer {0} on={1} color={2:X6} ltype={3}", CadLib.layerName(i), CadLib.layerOn(i), CadLib.layerColor(i), CadLib.layerLtypeName(i));
			for (int i = 0; i < CadLib.numberPoints(); i++)
			{
				CadLib.pointData(i, ref layer, ref x, ref y, ref z);
				Console.WriteLine("point {0} {1},{2},{3}", layer, x, y, z);
			}
			for (int i = 0; i < CadLib.lineArrayNum(); i++)
			{
				CadLib.lineData(i, ref layer, ref x, ref y, ref z, ref x1, ref y1, ref z1);
				Console.WriteLine("line {0} {1},{2},{3} {4},{5},{6}", layer, x, y, z, x1, y1, z1);
			}
			for (int i = 0; i < CadLib.numberCircles(); i++)
			{
				CadLib.circleData(i, ref layer, ref x, ref y, ref x1, ref y1);
				Console.WriteLine("circle {0} centre {1},{2} start {3},{4}", layer, x, y, x1, y1);
			}
			for (int i = 0; i < CadLib.numberArcs(); i++)
			{
				CadLib.arcData(i, ref layer, ref x, ref y, ref x1, ref y1, ref x2, ref y2);
				Console.WriteLine("arc {0} start {1},{2} centre {3},{4} end {5},{6}", layer, x, y, x1, y1, x2, y2);
			}
			for (int i = 0; i < CadLib.numberTexts(); i++)
			{
				CadLib.textData(i, ref text, ref a, ref b, ref x, ref y, ref z);
				Console.WriteLine("text '{0}' height {1} angle {2} at {3},{4},{5}", text, a, b, x, y, z);
			}
			for (int i = 0; i < CadLib.numberMTexts(); i++)
			{
				CadLib.mTextData(i, ref text, ref a, ref x, ref y, ref z);
				Console.WriteLine("mtext '{0}' height {1} at {2},{3},{4}", text, a, x, y, z);
			}
			for (int i = 0; i < CadLib.lwpolylineArrayNum(); i++)
			{
				// The data call gives only the closed flag. The vertices are read through a nested
				// index up to this polyline's own vertex count, appended to one line and printed
				// once.
				CadLib.lwpolylineData(i, ref closed);
				text = "lwpolyline closed=" + closed;
				for (int v = 0; v < CadLib.lwpolylineVertexNum(i); v++)
				{
					CadLib.lwpolylineVertex(i, v, ref layer, ref x, ref y, ref z, ref b);
					text += string.Format(" {0},{1},{2} bulge {3}", x, y, z, b);
				}
				Console.WriteLine(text);
			}
			for (int i = 0; i < CadLib.polyline2dArrayNum(); i++)
			{
				CadLib.polyline2dData(i, ref closed);
				text = "polyline2d closed=" + closed;
				for (int v = 0; v < CadLib.polyline2dVertexNum(i); v++)
				{
					CadLib.polyline2dVertex(i, v, ref layer, ref x, ref y, ref z, ref b);
					// 2D vertices print x, y and bulge but not z; the 3D loop below prints x, y
					// and z and drops the bulge it receives.
					text += string.Format(" {0},{1} bulge {2}", x, y, b);
				}
				Console.WriteLine(text);
			}
			for (int i = 0; i < CadLib.polyline3dArrayNum(); i++)
			{
				CadLib.polyline3dData(i, ref closed);
				text = "polyline3d closed=" + closed;
				for (int v = 0; v < CadLib.polyline3dVertexNum(i); v++)
				{
					CadLib.polyline3dVertex(i, v, ref layer, ref x, ref y, ref z, ref b);
					text += string.Format(" {0},{1},{2}", x, y, z);
				}
				Console.WriteLine(text);
			}
			for (int i = 0; i < CadLib.numberFaces(); i++)
			{
				CadLib.faceData(i, ref x, ref y, ref z, ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref x3, ref y3, ref z3);
				Console.WriteLine("face {0},{1},{2} {3},{4},{5} {6},{7},{8} {9},{10},{11}", x, y, z, x1, y1, z1, x2, y2, z2, x3, y3, z3);
			}
			for (int i = 0; i < CadLib.numberInserts(); i++)
			{
				CadLib.insertData(i, ref layer, ref text, ref x, ref y, ref z, ref a, ref b);
				Console.WriteLine("insert {0} {1} at {2},{3},{4} scale {5} rotation {6}", layer, text, x, y, z, a, b);
			}
			for (int i = 0; i < CadLib.NumberNotImplemented(); i++)
			{
				CadLib.NotImplementedData(i, ref text);
				Console.WriteLine("not implemented {0}", text);
			}
			return 0;
		}
		if (args.Length == 3 && args[0] == "draw")
		{
			double xl = 0, yl = 0, xr = 0, yr = 0;
			using (Bitmap bitmap = new Bitmap(400, 400))
			{
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.White);
					// ReleaseHdc comes before the drawn test so that the early return does not
					// leave the device context held; between GetHdc and ReleaseHdc, g must not be
					// used for drawing.
					IntPtr hdc = g.GetHdc();
					// The size passed matches the 400 by 400 bitmap, and the four refs come back
					// as the extents printed below.
					bool drawn = cad.DrawSymbolFunc(args[1], hdc, 400, 400, ref xl, ref yl, ref xr, ref yr);
					g.ReleaseHdc(hdc);
					if (!drawn)
						return 1;
				}
				// Saving is reached only when drawing succeeded and the Graphics has been
				// disposed; a failed draw returns 1 and writes no file.
				bitmap.Save(args[2], System.Drawing.Imaging.ImageFormat.Png);
			}
			Console.WriteLine("extents {0},{1} {2},{3}", xl, yl, xr, yr);
			return 0;
		}
		Console.Error.WriteLine("usage: example.exe write out.dxf | read in.dxf | draw in.dxf out.png");
		return 2;
	}
}
