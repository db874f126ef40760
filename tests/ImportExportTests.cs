/*
 * Runs CadLib's import and export against DXF files. The first test reads a prepared file and
 * checks, through CadLib's static accessors, the layers and each entity kind. The second test
 * writes a drawing through the instance methods, reads it back the same way and inspects the DXF
 * text lines. It then has Python's ezdxf load the file and count its model-space entities.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using cadlibwrapper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ImportExportTests
{
	[Fact]
	public void ReadDrawingGivesBackTheFilesLayersAndEntities()
	{
		// Read results are held by static CadLib members queried below, so each ReadDrawing
		// replaces what the previous one left. That is why the assembly turns off parallel tests.
		Assert.True(new CadLib().ReadDrawing(Path.Combine("data", "import.dxf")));

		Assert.Equal(new[] { "0", "ROADS", "HIDDEN" }, new[] { CadLib.layerName(0), CadLib.layerName(1), CadLib.layerName(2) });
		Assert.True(CadLib.layerOn(1));
		Assert.False(CadLib.layerOn(2));
		// A colour comes back as one integer: 255 for layer 1, and 255 * 65536, the third byte
		// only, for layer 2.
		Assert.Equal(255, CadLib.layerColor(1));
		Assert.Equal(255 * 65536, CadLib.layerColor(2));
		Assert.Equal("DASHED", CadLib.layerLtypeName(1));

		string layer = null, name = null;
		double x = 0, y = 0, z = 0, x1 = 0, y1 = 0, z1 = 0, x2 = 0, y2 = 0, z2 = 0, x3 = 0, y3 = 0, z3 = 0, a = 0, b = 0;
		bool closed = false;
		Assert.Equal(1, CadLib.numberPoints());
		CadLib.pointData(0, ref layer, ref x, ref y, ref z);
		Assert.Equal(new object[] { "ROADS", 1.5, 2.5, 3.5 }, new object[] { layer, x, y, z });
		Assert.Equal(1, CadLib.lineArrayNum());
		CadLib.lineData(0, ref layer, ref x, ref y, ref z, ref x1, ref y1, ref z1);
		Assert.Equal(new[] { 0, 0, 1, 10, 5, 2.0 }, new[] { x, y, z, x1, y1, z1 });
		CadLib.circleData(0, ref layer, ref x, ref y, ref x1, ref y1);
		Assert.Equal(new[] { 10, 20, 10, 25.0 }, new[] { x, y, x1, y1 });
		// Outputs are passed in a different order here. x1, y1 and x2, y2 receive the arc's two
		// ends, (2, 0) and (0, 2). The x of the end is rounded because a cosine at π/2 is not
		// exactly zero.
		CadLib.arcData(0, ref layer, ref x1, ref y1, ref x, ref y, ref x2, ref y2);
		Assert.Equal(new[] { 2, 0, 0, 2.0 }, new[] { x1, y1, System.Math.Round(x2, 9), y2 });

		Assert.Equal(1, CadLib.numberTexts());
		CadLib.textData(0, ref name, ref a, ref b, ref x, ref y, ref z);
		Assert.Equal(new object[] { "Hello", 2.5, 4.0, 5.0, 6.0 }, new object[] { name, a, x, y, z });
		// Angles come back in radians and are compared to nine decimal places.
		Assert.Equal(System.Math.PI / 6, b, 9);
		CadLib.mTextData(0, ref name, ref a, ref x, ref y, ref z);
		Assert.Equal(new object[] { "Part one and two", 1.5, 7.0, 8.0 }, new object[] { name, a, x, y });

		Assert.Equal(1, CadLib.lwpolylineArrayNum());
		Assert.Equal(2, CadLib.lwpolylineVertexNum(0));
		CadLib.lwpolylineData(0, ref closed);
		Assert.True(closed);
		CadLib.lwpolylineVertex(0, 0, ref layer, ref x, ref y, ref z, ref b);
		Assert.Equal(new[] { 0, 0, 4, 0.5 }, new[] { x, y, z, b });
		Assert.Equal(1, CadLib.polyline2dArrayNum());
		CadLib.polyline2dData(0, ref closed);
		Assert.False(closed);
		Assert.Equal(2, CadLib.polyline2dVertexNum(0));
		CadLib.polyline2dVertex(0, 0, ref layer, ref x, ref y, ref z, ref b);
		Assert.Equal(new[] { 1, 2, 0, 0.25 }, new[] { x, y, z, b });
		Assert.Equal(1, CadLib.polyline3dArrayNum());
		CadLib.polyline3dData(0, ref closed);
		Assert.True(closed);
		CadLib.polyline3dVertex(0, 1, ref layer, ref x, ref y, ref z, ref b);
		Assert.Equal(new[] { 4, 5, 6.0 }, new[] { x, y, z });

		Assert.Equal(1, CadLib.numberFaces());
		CadLib.faceData(0, ref x, ref y, ref z, ref x1, ref y1, ref z1, ref x2, ref y2, ref z2, ref x3, ref y3, ref z3);
		Assert.Equal(new[] { 1, 1, 1, 0, 1, 1.0 }, new[] { x2, y2, z2, x3, y3, z3 });

		Assert.Equal(1, CadLib.numberInserts());
		CadLib.insertData(0, ref layer, ref name, ref x, ref y, ref z, ref a, ref b);
		Assert.Equal(new object[] { "TREE", 50.0, 60.0, 2.0 }, new object[] { name, x, y, a });
		Assert.Equal(System.Math.PI / 4, b, 9);

		// An entity kind the reader does not map, here a spline, is counted separately and
		// reported by its type name.
		Assert.Equal(1, CadLib.NumberNotImplemented());
		CadLib.NotImplementedData(0, ref name);
		Assert.Equal("SPLINE", name);
	}

	[Fact]
	public void WrittenDrawingReadsBackAndAnotherReaderAcceptsIt()
	{
		string file = Path.GetFullPath("export.dxf");
		CadLib cad = new CadLib();
		Assert.True(cad.WriteDrawing(file, 0, 0, 0));
		cad.WriteLayout(true, 0, 0, 0);
		// Written in model space (WriteLayout(true, ...)). The points added after the later
		// WriteLayout calls are not counted by numberPoints or by ezdxf.
		cad.WritePointFunc("SURVEY", 0x00FF00, 100.25, 200.5, 12.75);
		cad.WriteLineFunc("SURVEY", 0, "DASHED", 1, 0, 0, 1, 10, 0, 2E+12);
		// Called after entities already use the layer. The colour 0x0000FF still reads back as
		// 0xFF, and the line-type name "dashed" comes back as "DASHED".
		cad.WriteLayerFunc("SURVEY", 0x0000FF, "dashed");
		cad.WriteSplineFunc("SURVEY", 0xFF, "CONTINUOUS", 1, new List<double> { 0, 1, 2 }, new List<double> { 0, 1, 0 }, new List<double> { 0, 0, 0 }, null);
		cad.WriteArcFunc("SURVEY", 0xFF, 0, 10, 0, 0, 0, 0, 10);
		cad.WriteArcFunc("SURVEY", 0xFF, 0, 5, 0, 0, 0, 5, 0);
		cad.WriteFaceFunc("SURVEY", 0xFF, 0, 0, 0, 1, 0, 0, 1, 1, 0, 0, 1, 0);
		cad.WritePolyline2DFunc("SURVEY", 0xFF, "CONTINUOUS", 1, new List<double> { 0, 5 }, new List<double> { 0, 5 }, new List<double> { 0.5, 0 });
		cad.WritePolyline3DFunc("SURVEY", 0xFF, "CONTINUOUS", 1, new List<double> { 0, 5 }, new List<double> { 0, 5 }, new List<double> { 1, 2 }, new List<double> { 0, 0 });
		cad.WriteTextFunc("SURVEY", 0xFF, 0, 1, "STANDARD", "Label", 2, 900, 3, 4, 0);
		// A text starting with '#' reads back as "ST1", and a second circle appears at the text
		// point plus (1.5, 0.5): (21.5, 30.5).
		cad.WriteTextFunc("SURVEY", 0xFF, 0, 1, "STANDARD", "#ST1", 1, 0, 20, 30, 0);
		cad.WriteLayout(false, 1, 0, 0);
		cad.WritePointFunc("SURVEY", 0xFF, 1, 1, 1);
		cad.WriteLayout(false, 2, 0, 0);
		cad.WritePointFunc("SURVEY", 0xFF, 2, 2, 2);
		cad.WriteLayout(false, 2, 0, 0);
		cad.WritePointFunc("SURVEY", 0xFF, 3, 3, 3);
		Assert.True(cad.WriteDrawingEnd());

		Assert.True(cad.ReadDrawing(file));
		int survey = 0;
		while (CadLib.layerName(survey) != "SURVEY")
			survey++;
		Assert.Equal(0xFF, CadLib.layerColor(survey));
		Assert.Equal("DASHED", CadLib.layerLtypeName(survey));
		string layer = null, text = null;
		double x = 0, y = 0, z = 0, x1 = 0, y1 = 0, z1 = 0, b = 0, h = 0;
		Assert.Equal(1, CadLib.numberPoints());
		CadLib.pointData(0, ref layer, ref x, ref y, ref z);
		Assert.Equal(new object[] { "SURVEY", 100.25, 200.5, 12.75 }, new object[] { layer, x, y, z });
		CadLib.lineData(0, ref layer, ref x, ref y, ref z, ref x1, ref y1, ref z1);
		Assert.Equal(new[] { 1, 10, 0.0 }, new[] { z, x1, z1 });
		Assert.Equal(1, CadLib.numberArcs());
		// x1 and y1 take several outputs, so only the last values stay in them. x and y receive
		// (10, 0), rounded to nine places.
		CadLib.arcData(0, ref layer, ref x, ref y, ref x1, ref y1, ref x1, ref y1);
		Assert.Equal(new[] { 10, 0.0 }, new[] { x, System.Math.Round(y, 9) });
		Assert.Equal("SURVEY", layer);
		Assert.Equal(2, CadLib.numberCircles());
		CadLib.circleData(0, ref layer, ref x, ref y, ref x1, ref y1);
		Assert.Equal(5.0, y1);
		Assert.Equal(1, CadLib.numberFaces());
		// The bulge of the first 2D vertex is the first item of the fourth list, 0.5.
		CadLib.polyline2dVertex(0, 0, ref layer, ref x, ref y, ref z, ref b);
		Assert.Equal(0.5, b);
		CadLib.polyline3dVertex(0, 1, ref layer, ref x, ref y, ref z, ref b);
		Assert.Equal(new[] { 5, 5, 2.0 }, new[] { x, y, z });
		Assert.Equal(2, CadLib.numberTexts());
		CadLib.textData(0, ref text, ref h, ref b, ref x, ref y, ref z);
		Assert.Equal(new object[] { "Label", 2.0, 3.0, 4.0 }, new object[] { text, h, x, y });
		Assert.Equal(-System.Math.PI / 2, b, 9);
		CadLib.textData(1, ref text, ref h, ref b, ref x, ref y, ref z);
		Assert.Equal("ST1", text);
		CadLib.circleData(1, ref layer, ref x, ref y, ref x1, ref y1);
		Assert.Equal(new[] { 20 + 1.5, 30 + 0.5 }, new[] { x, y });

		Assert.Equal(1, CadLib.NumberNotImplemented());
		CadLib.NotImplementedData(0, ref text);
		Assert.Equal("SPLINE", text);

		// Page 2 written again falls back to the active layout, Layout1.
		string[] dxf = File.ReadAllLines(file);
		Assert.Equal(2, System.Array.FindAll(dxf, l => l == "Layout1").Length);
		Assert.Contains("layout2", dxf);
		// Counts model-space entities in an independent reader. The 11 are: point, line, spline,
		// two arcs, face, two polylines, two texts, and the circle from "#ST1".
		ProcessStartInfo ezdxf = new ProcessStartInfo("/usr/bin/python3",
			"-c \"import ezdxf, sys; d = ezdxf.readfile(sys.argv[1]); print(len(d.modelspace()))\" " + file);
		ezdxf.UseShellExecute = false;
		ezdxf.RedirectStandardOutput = true;
		ezdxf.RedirectStandardError = true;
		using (Process p = Process.Start(ezdxf))
		{
			// Standard error is appended so a failing exit code shows Python's message in the
			// assertion.
			string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
			p.WaitForExit();
			Assert.True(p.ExitCode == 0, output);
			Assert.Equal("11", output.Trim());
		}
	}
}
