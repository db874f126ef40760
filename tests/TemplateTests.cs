/*
 * Tests CadLib's calls that bring content from other drawing files into the one being written.
 * These are a template's line types and text styles, a border with filled fields, and symbol
 * blocks with attributes. Make writes a helper drawing's model space through CadLib. The checks
 * then open the output with WW.Cad's DxfReader or DwgReader, or with CadLib's own ReadDrawing.
 */
using System.Collections.Generic;
using System.IO;
using cadlibwrapper;
using WW.Cad.Model.Entities;
using Xunit;

public class TemplateTests
{
	/// <summary>Writes a drawing's model space through CadLib, as the host makes its templates and symbols.</summary>
	internal static string Make(string name, System.Action<CadLib> body)
	{
		// WriteDrawing's result is not checked here; only the closing WriteDrawingEnd is asserted.
		CadLib cad = new CadLib();
		cad.WriteDrawing(name, 0, 0, 0);
		cad.WriteLayout(true, 0, 0, 0);
		body(cad);
		Assert.True(cad.WriteDrawingEnd());
		// The file is written relative to the current directory, so its full path is returned for
		// callers to pass on.
		return Path.GetFullPath(name);
	}

	[Fact]
	public void AcadOptionsBringTheTemplatesLineTypesAndTextStyles()
	{
		WW.Cad.Model.DxfModel template = new WW.Cad.Model.DxfModel(WW.Cad.Model.DxfVersion.Dxf15);
		template.LineTypes.Add(new WW.Cad.Model.Tables.DxfLineType("DASHDOT", 1, -0.5, 0, -0.5));
		template.TextStyles.Add(new WW.Cad.Model.Tables.DxfTextStyle("ROMANS"));
		template.TextStyles.Add(new WW.Cad.Model.Tables.DxfTextStyle("romans_wide"));
		template.TextStyles.Add(new WW.Cad.Model.Tables.DxfTextStyle(""));
		WW.Cad.IO.DwgWriter.Write("template.dwg", template);

		CadLib cad = new CadLib();
		// && stops at a failed WriteDrawing. Otherwise the result is that of WriteAcadOptions on a
		// missing file, which must be false. The drawing stays open for the calls that follow.
		Assert.False(cad.WriteDrawing("options.dxf", 0, 0, 0) && cad.WriteAcadOptions("missing.dwg"));
		cad.WriteLayout(true, 0, 0, 0);
		Assert.True(cad.WriteAcadOptions("template.dwg"));
		cad.WriteTextFunc("0", 0, 0, 1, "romans", "Styled", 1, 0, 0, 0, 0);
		cad.WriteDrawingEnd();

		WW.Cad.Model.DxfModel model = WW.Cad.IO.DxfReader.Read("options.dxf");
		// CONTINUOUS is kept and DASHDOT is added from the template. A name that differs only in
		// case is not doubled.
		Assert.Equal(new[] { "CONTINUOUS", "DASHDOT" }, new List<WW.Cad.Model.Tables.DxfLineType>(model.LineTypes).ConvertAll(t => t.Name));
		Assert.Equal(new[] { "STANDARD", "ROMANS", "romans_wide" }, new List<WW.Cad.Model.Tables.DxfTextStyle>(model.TextStyles).ConvertAll(t => t.Name));
		Assert.Equal("ROMANS", ((DxfText)model.Entities[0]).Style.Name);
	}

	[Fact]
	public void BorderLandsInTheLayoutWithItsFieldsFilled()
	{
		string border = Make("border.dwg", cad =>
		{
			cad.WriteLayerFunc("FRAME", 0xFF, "CONTINUOUS");
			cad.WriteLineFunc("FRAME", 0, "BORDER", 1, 0, 0, 0, 100, 0, 0);
			cad.WriteTextFunc("FRAME", 0, 0, 1, "STANDARD", "Title", 2, 0, 5, 5, 0);
			cad.WriteTextFunc("FRAME", 0, 0, 1, "STANDARD", "Scale 1:500", 2, 0, 5, 10, 0);
		});
		CadLib export = new CadLib();
		// A missing border file must give false once the drawing is open.
		Assert.False(export.WriteDrawing("bordered.dwg", 0, 0, 0) && export.WriteBorderFunc("missing.dwg", null, null));
		export.WriteLayout(false, 1, 0, 0);
		Assert.True(export.WriteBorderFunc(border, new List<string> { "TITLE" }, new List<string> { "My survey" }));
		export.WriteDrawingEnd();

		WW.Cad.Model.DxfModel model = WW.Cad.IO.DwgReader.Read("bordered.dwg");
		// The border's layer arrives with its colour, whose 0xFF reads back in the R byte.
		Assert.Equal(0xFF, model.Layers["FRAME"].Color.R);
		Assert.True(model.LineTypes.Contains("BORDER"));
		List<string> texts = model.ActiveLayout.Entities.FindAll(e => e is DxfText).ConvertAll(e => ((DxfText)e).Text);
		Assert.Equal(new[] { "My survey", "Scale 1:500" }, texts);
		Assert.Single(model.ActiveLayout.Entities.FindAll(e => e is DxfLine));

		// The same instance can read after writing. The border file itself still holds its single
		// line.
		Assert.True(export.ReadDrawing(border));
		Assert.Equal(1, CadLib.lineArrayNum());
	}

	[Fact]
	public void SymbolsInsertTheirBlocksWithAttributes()
	{
		Directory.CreateDirectory("symbols");
		Make(Path.Combine("symbols", "tree.dwg"), cad => cad.WriteArcFunc("0", 0, 0, 1, 0, 0, 0, 1, 0));
		CadLib export = new CadLib();
		export.WriteDrawing("symbols.dxf", 0, 0, 0);
		export.WriteLayout(true, 0, 0, 0);
		// "Tree.DWG" loads symbols/tree.dwg as block TREE. A name with no file behind it gives
		// false.
		Assert.True(export.WriteBlocksFunc("symbols", "Tree.DWG"));
		Assert.False(export.WriteBlocksFunc("symbols", "none"));
		export.WriteStartBlock("MARK");
		export.WriteLineFunc("0", 0, "CONTINUOUS", 1, 0, 0, 0, 1, 1, 0);
		// The MARK block reads back with two entities, the line and this text.
		export.WriteTextFunc("0", 0, 0, 1, "STANDARD", "#M", 1, 0, 0, 0, 0);
		export.WriteEndBlock();
		// The block name is given as the file name and comes back as TREE. Rotation 30 reads back
		// as π/3.
		Assert.True(export.WriteSymbolFunc("tree.dwg", "SYMBOLS", 10, 20, 0, 2, 30));
		// Written straight after an insert, the attribute belongs to it: the first model-space
		// insert holds it, with text "12.5" and alignment x 11.
		export.WriteAttributeFunc("HEIGHT", "SYMBOLS", 0, "STANDARD", "12.5", 1, 0, 11, 20, 0);
		Assert.True(export.WriteSymbolFunc("MARK", "SYMBOLS", 0, 0, 0, 1, 0));
		// A block that was never defined gives false, and no insert is counted for it.
		Assert.False(export.WriteSymbolFunc("NONE", "SYMBOLS", 0, 0, 0, 1, 0));
		export.WriteDrawingEnd();

		Assert.True(export.ReadDrawing("symbols.dxf"));
		Assert.Equal(2, CadLib.numberInserts());
		string layer = null, name = null;
		double x = 0, y = 0, z = 0, scale = 0, rotation = 0;
		CadLib.insertData(0, ref layer, ref name, ref x, ref y, ref z, ref scale, ref rotation);
		Assert.Equal(new object[] { "SYMBOLS", "TREE", 10.0, 20.0, 2.0 }, new object[] { layer, name, x, y, scale });
		Assert.Equal(System.Math.PI / 3, rotation, 9);

		WW.Cad.Model.DxfModel model = WW.Cad.IO.DxfReader.Read("symbols.dxf");
		Assert.IsType<DxfCircle>(Assert.Single(model.Blocks["TREE"].Entities));
		Assert.Equal(2, model.Blocks["MARK"].Entities.Count);
		DxfAttribute attribute = Assert.Single(((DxfInsert)model.Entities[0]).Attributes);
		Assert.Equal("12.5", attribute.Text);
		Assert.Equal(11, attribute.AlignmentPoint1.X);
	}
}
