// Replaces the commercial CAD library's file reading and writing (WW.Cad.IO), which no registry serves:
// ASCII DXF of the entities in Entities.cs. DWG is a stand-in: the same DXF text under a .dwg name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using WW.Cad.Base;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Objects;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Cad.IO
{
	public static class DxfReader
	{
		public static DxfModel Read(string path) { return new DxfTextReader(File.ReadAllLines(path)).Read(); }
	}

	public static class DxfWriter
	{
		public static void Write(string path, DxfModel model)
		{
			using (StreamWriter w = new StreamWriter(path))
				new DxfTextWriter(w).Write(model);
		}
	}

	/// <summary>Stand-in: no binary DWG; reads the DXF text that DwgWriter writes.</summary>
	public static class DwgReader
	{
		public static DxfModel Read(string path) { return DxfReader.Read(path); }
	}

	/// <summary>Stand-in: no binary DWG; writes the same text as DxfWriter.</summary>
	public static class DwgWriter
	{
		public static void Write(string path, DxfModel model) { DxfWriter.Write(path, model); }
	}

	/// <summary>One DXF record: its type (group 0) and the group pairs up to the next record.</summary>
	internal class DxfRecord
	{
		internal string Type;
		internal readonly List<KeyValuePair<int, string>> Pairs = new List<KeyValuePair<int, string>>();

		internal string S(int code, string otherwise = null)
		{
			foreach (KeyValuePair<int, string> p in Pairs)
				if (p.Key == code)
					return p.Value;
			return otherwise;
		}

		internal double Number(int code, string s)
		{
			double d;
			if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
				throw new DxfException("Bad number", new DxfMessage(Type + ": group " + code + " holds " + s));
			return d;
		}

		internal double D(int code, double otherwise = 0)
		{
			string s = S(code);
			return s == null ? otherwise : Number(code, s);
		}

		/// <summary>Every value of a group that stands more than once.</summary>
		internal List<double> All(int code) { return Pairs.FindAll(p => p.Key == code).ConvertAll(p => Number(code, p.Value)); }

		internal int I(int code) { return (int)D(code); }

		internal Point3D P(int code) { return new Point3D(D(code), D(code + 10), D(code + 20)); }

		internal double Radians(int code) { return D(code) * System.Math.PI / 180; }
	}

	internal class DxfTextReader
	{
		// The standard colour table for indices 1 to 9.
		private static readonly int[] indexColors = { 0xFF0000, 0xFFFF00, 0x00FF00, 0x00FFFF, 0x0000FF, 0xFF00FF, 0xFFFFFF, 0x414141, 0x808080 };

		private readonly List<DxfRecord> records = new List<DxfRecord>();
		private readonly DxfModel model = new DxfModel(DxfVersion.Dxf15);
		private int next;

		internal DxfTextReader(string[] lines)
		{
			for (int i = 0; i + 1 < lines.Length; i += 2)
			{
				int code;
				if (!int.TryParse(lines[i].Trim(), out code))
					throw new DxfException("Not a DXF file", new DxfMessage("line " + (i + 1) + ": " + lines[i]));
				if (code == 0)
					records.Add(new DxfRecord { Type = lines[i + 1].Trim() });
				else if (records.Count > 0)
					records[records.Count - 1].Pairs.Add(new KeyValuePair<int, string>(code, lines[i + 1].TrimEnd('\r')));
			}
		}

		internal DxfModel Read()
		{
			string section = null;
			DxfBlock block = null;
			while (next < records.Count)
			{
				DxfRecord r = records[next++];
				if (r.Type == "SECTION")
				{
					section = r.S(2);
					// Only $INSUNITS is taken from the header; the library also reads the other
					// header variables, such as $EXTMIN and $EXTMAX, which DxfTextWriter writes.
					int units = r.Pairs.FindIndex(p => p.Key == 9 && p.Value == "$INSUNITS");
					if (units >= 0)
						model.Header.InsUnits = (DrawingUnits)int.Parse(r.Pairs[units + 1].Value.Trim());
				}
				else if (r.Type == "LTYPE")
					Get(model.LineTypes, r.S(2), n => new DxfLineType(n)).Pattern = r.All(49).ToArray();
				else if (r.Type == "STYLE")
					Get(model.TextStyles, r.S(2), n => new DxfTextStyle(n));
				else if (r.Type == "LAYER")
				{
					DxfLayer layer = Get(model.Layers, r.S(2), n => new DxfLayer(n));
					layer.Enabled = r.I(62) >= 0;
					int rgb = Rgb(r, 0xFFFFFF);
					layer.Color = Color.CreateFromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
					layer.LineType = Get(model.LineTypes, r.S(6, "CONTINUOUS"), n => new DxfLineType(n));
				}
				else if (r.Type == "BLOCK")
				{
					string name = r.S(2, "");
					block = name.StartsWith("*") ? null : Get(model.Blocks, name, n => new DxfBlock(n));
				}
				else if (r.Type == "ENDBLK")
					block = null;
				else if (section == "BLOCKS" && block != null || section == "ENTITIES")
				{
					DxfEntity e = Entity(r);
					if (e == null)
						continue;
					if (block != null)
						block.Entities.Add(e);
					else if (r.I(67) == 1)
						(r.S(410) == null ? model.ActiveLayout : Get(model.Layouts, r.S(410), n => new DxfLayout(n))).Entities.Add(e);
					else
						model.Entities.Add(e);
				}
			}
			return model;
		}

		/// <summary>The true colour (group 420), else the standard colour of the index (62), else otherwise.</summary>
		private static int Rgb(DxfRecord r, int otherwise)
		{
			int index = System.Math.Abs(r.I(62));
			// Only indices 1 to 9 get a colour here, so any other index falls back to otherwise,
			// whereas the library maps the whole index range of the DXF colour table.
			return r.S(420) != null ? r.I(420) : index >= 1 && index <= 9 ? indexColors[index - 1] : otherwise;
		}

		private static T Get<T>(DxfNamedCollection<T> collection, string name, Func<string, T> make) where T : DxfNamedObject
		{
			T item = collection.Find(name);
			if (item == null)
			{
				item = make(name);
				collection.Add(item);
			}
			return item;
		}

		/// <summary>The records that follow a POLYLINE or INSERT, up to its SEQEND.</summary>
		private List<DxfRecord> Followers(string type)
		{
			List<DxfRecord> list = new List<DxfRecord>();
			while (next < records.Count && records[next].Type == type)
				list.Add(records[next++]);
			if (next < records.Count && records[next].Type == "SEQEND")
				next++;
			return list;
		}

		private DxfEntity Entity(DxfRecord r)
		{
			DxfEntity e;
			switch (r.Type)
			{
				case "POINT":
					e = new DxfPoint(r.D(10), r.D(20), r.D(30));
					break;
				case "LINE":
					e = new DxfLine(r.P(10), r.P(11));
					break;
				case "CIRCLE":
					DxfCircle circle = new DxfCircle(new Point2D(), r.D(40));
					circle.Center = r.P(10);
					e = circle;
					break;
				case "ARC":
					e = new DxfArc(r.P(10), r.D(40), r.Radians(50), r.Radians(51));
					break;
				case "TEXT":
				case "ATTRIB":
					DxfText text = r.Type == "TEXT" ? new DxfText("", new Point3D(), 0) : new DxfAttribute(new DxfAttributeDefinition { TagString = r.S(2) });
					text.Text = r.S(1, "");
					text.AlignmentPoint1 = r.P(10);
					text.Height = r.D(40);
					text.AlignmentPoint2 = r.P(11);
					text.Rotation = r.Radians(50);
					text.Style = Get(model.TextStyles, r.S(7, "STANDARD"), n => new DxfTextStyle(n));
					text.HorizontalAlignment = (TextHorizontalAlignment)r.I(72);
					text.VerticalAlignment = (TextVerticalAlignment)r.I(r.Type == "TEXT" ? 73 : 74);
					e = text;
					break;
				case "MTEXT":
					DxfMText mtext = new DxfMText();
					foreach (KeyValuePair<int, string> p in r.Pairs)
						if (p.Key == 3)
							mtext.Text += p.Value;
					mtext.Text += r.S(1, "");
					mtext.Height = r.D(40);
					mtext.InsertionPoint = r.P(10);
					e = mtext;
					break;
				case "LWPOLYLINE":
					DxfLwPolyline lw = new DxfLwPolyline();
					lw.Closed = (r.I(70) & 1) != 0;
					lw.Elevation = r.D(38);
					foreach (KeyValuePair<int, string> p in r.Pairs)
					{
						if (p.Key == 10)
							lw.Vertices.Add(new DxfLwPolyline.Vertex());
						if (lw.Vertices.Count == 0 || p.Key != 10 && p.Key != 20 && p.Key != 42)
							continue;
						DxfLwPolyline.Vertex v = lw.Vertices[lw.Vertices.Count - 1];
						double d = r.Number(p.Key, p.Value);
						if (p.Key == 10)
							v.X = d;
						else if (p.Key == 20)
							v.Y = d;
						else
							v.Bulge = d;
						lw.Vertices[lw.Vertices.Count - 1] = v;
					}
					e = lw;
					break;
				case "POLYLINE":
					bool closed = (r.I(70) & 1) != 0;
					List<DxfRecord> vertices = Followers("VERTEX");
					if ((r.I(70) & 8) != 0)
					{
						DxfPolyline3D poly3 = new DxfPolyline3D();
						poly3.Closed = closed;
						foreach (DxfRecord v in vertices)
							poly3.Vertices.Add(new DxfVertex3D(v.P(10)));
						e = poly3;
					}
					else
					{
						DxfPolyline2D poly2 = new DxfPolyline2D();
						poly2.Closed = closed;
						foreach (DxfRecord v in vertices)
						{
							DxfVertex2D vertex = new DxfVertex2D(new Point2D(v.D(10), v.D(20)));
							vertex.Bulge = v.D(42);
							poly2.Vertices.Add(vertex);
						}
						e = poly2;
					}
					break;
				case "3DFACE":
					e = new Dxf3DFace(r.P(10), r.P(11), r.P(12), r.P(13));
					break;
				case "INSERT":
					DxfInsert insert = new DxfInsert(Get(model.Blocks, r.S(2, ""), n => new DxfBlock(n)), r.P(10));
					insert.ScaleFactor = new Vector3D(r.D(41, 1), r.D(42, 1), r.D(43, 1));
					insert.Rotation = r.Radians(50);
					if (r.I(66) == 1)
						foreach (DxfRecord a in Followers("ATTRIB"))
							insert.Attributes.Add((DxfAttribute)Entity(a));
					e = insert;
					break;
				case "SPLINE":
					DxfSpline spline = new DxfSpline();
					// Only fit points (groups 11, 21, 31) are read, while the library also reads
					// degree, control points and knots.
					List<double> fx = r.All(11), fy = r.All(21), fz = r.All(31);
					for (int i = 0; i < fx.Count; i++)
						spline.FitPoints.Add(new Point3D(fx[i], fy[i], fz[i]));
					e = spline;
					break;
				// Any other record type, such as ELLIPSE, HATCH or DIMENSION, gives null and is
				// dropped, while the library reads those kinds as well.
				default:
					return null;
			}
			e.Layer = Get(model.Layers, r.S(8, "0"), n => new DxfLayer(n));
			string lineType = r.S(6);
			if (lineType != null && lineType.ToUpper() != "BYLAYER")
				e.LineType = Get(model.LineTypes, lineType, n => new DxfLineType(n));
			int rgb = Rgb(r, -1);
			if (rgb >= 0)
				e.Color = EntityColor.CreateFromRgb((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb);
			return e;
		}
	}

	internal class DxfTextWriter : IEntityVisitor
	{
		private readonly TextWriter w;
		private string layout;

		internal DxfTextWriter(TextWriter w) { this.w = w; }

		private void Pair(int code, object value)
		{
			w.WriteLine(code);
			w.WriteLine(value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.InvariantCulture));
		}

		private void Point(int code, Point3D p)
		{
			Pair(code, p.X);
			Pair(code + 10, p.Y);
			Pair(code + 20, p.Z);
		}

		private static int Rgb(byte r, byte g, byte b) { return r << 16 | g << 8 | b; }

		private static double Degrees(double radians) { return radians * 180 / System.Math.PI; }

		/// <summary>Writes pairs given as code, value, code, value ...</summary>
		private void Pairs(params object[] pairs)
		{
			for (int i = 0; i + 1 < pairs.Length; i += 2)
				Pair((int)pairs[i], pairs[i + 1]);
		}

		internal void Write(DxfModel model)
		{
			// $ACADVER is written as AC1015 for any model, and the file gets no entity handles and
			// no OBJECTS section, unlike the library's writer, which writes both.
			Pairs(0, "SECTION", 2, "HEADER", 9, "$ACADVER", 1, "AC1015", 9, "$INSUNITS", 70, (int)model.Header.InsUnits);
			if (model.Header.Extents.Initialized)
			{
				Pair(9, "$EXTMIN");
				Point(10, model.Header.Extents.Min);
				Pair(9, "$EXTMAX");
				Point(10, model.Header.Extents.Max);
			}
			Pairs(0, "ENDSEC", 0, "SECTION", 2, "TABLES", 0, "TABLE", 2, "LTYPE");
			foreach (DxfLineType lineType in model.LineTypes)
			{
				double length = 0;
				foreach (double dash in lineType.Pattern)
					length += System.Math.Abs(dash);
				Pairs(0, "LTYPE", 2, lineType.Name, 70, 0, 3, "", 72, 65, 73, lineType.Pattern.Length, 40, length);
				foreach (double dash in lineType.Pattern)
					Pair(49, dash);
			}
			Pairs(0, "ENDTAB", 0, "TABLE", 2, "LAYER");
			foreach (DxfLayer layer in model.Layers)
				Pairs(0, "LAYER", 2, layer.Name, 70, 0, 62, layer.Enabled ? 7 : -7, 420, Rgb(layer.Color.R, layer.Color.G, layer.Color.B), 6, layer.LineType.Name);
			Pairs(0, "ENDTAB", 0, "TABLE", 2, "STYLE");
			foreach (DxfTextStyle style in model.TextStyles)
				Pairs(0, "STYLE", 2, style.Name, 70, 0, 40, 0.0, 41, 1.0, 3, "txt");
			Pairs(0, "ENDTAB", 0, "ENDSEC", 0, "SECTION", 2, "BLOCKS");
			foreach (DxfBlock block in model.Blocks)
			{
				Pairs(0, "BLOCK", 8, "0", 2, block.Name, 70, 0, 10, 0.0, 20, 0.0, 30, 0.0, 3, block.Name);
				Entities(block.Entities);
				Pairs(0, "ENDBLK", 8, "0");
			}
			Pairs(0, "ENDSEC", 0, "SECTION", 2, "ENTITIES");
			Entities(model.Entities);
			foreach (DxfLayout paper in model.Layouts)
			{
				layout = paper.Name;
				Entities(paper.Entities);
			}
			layout = null;
			Pairs(0, "ENDSEC", 0, "EOF");
		}

		private void Entities(List<DxfEntity> entities)
		{
			foreach (DxfEntity e in entities)
				e.Accept(this);
		}

		/// <summary>Writes the groups that all entities have; with subclass markers where a reader needs them.</summary>
		private void Common(string type, DxfEntity e, string subclass = null)
		{
			Pair(0, type);
			if (subclass != null)
				Pair(100, "AcDbEntity");
			if (layout != null)
				Pairs(67, 1, 410, layout);
			Pair(8, e.Layer == null ? "0" : e.Layer.Name);
			if (e.LineType != null)
				Pair(6, e.LineType.Name);
			if (e.Color.IsSet)
				Pair(420, Rgb(e.Color.R, e.Color.G, e.Color.B));
			if (subclass != null)
				Pair(100, subclass);
		}

		public void Visit(DxfPoint point)
		{
			Common("POINT", point);
			Point(10, point.Position);
		}

		public void Visit(DxfLine line)
		{
			Common("LINE", line);
			Point(10, line.Start);
			Point(11, line.End);
		}

		public void Visit(DxfCircle circle)
		{
			Common("CIRCLE", circle);
			Point(10, circle.Center);
			Pair(40, circle.Radius);
		}

		public void Visit(DxfArc arc)
		{
			Common("ARC", arc);
			Point(10, arc.Center);
			Pairs(40, arc.Radius, 50, Degrees(arc.StartAngle), 51, Degrees(arc.EndAngle));
		}

		public void Visit(DxfText text)
		{
			DxfAttribute attribute = text as DxfAttribute;
			Common(attribute == null ? "TEXT" : "ATTRIB", text);
			Point(10, text.AlignmentPoint1);
			Pairs(40, text.Height, 1, text.Text, 50, Degrees(text.Rotation), 7, text.Style == null ? "STANDARD" : text.Style.Name, 72, (int)text.HorizontalAlignment);
			Point(11, text.AlignmentPoint2);
			if (attribute != null)
				Pairs(2, attribute.TagString, 70, 0, 74, (int)text.VerticalAlignment);
			else
				Pair(73, (int)text.VerticalAlignment);
		}

		public void Visit(DxfMText text)
		{
			Common("MTEXT", text, "AcDbMText");
			Point(10, text.InsertionPoint);
			Pair(40, text.Height);
			Pair(1, text.Text);
		}

		public void Visit(DxfLwPolyline polyline)
		{
			Common("LWPOLYLINE", polyline);
			Pairs(90, polyline.Vertices.Count, 70, polyline.Closed ? 1 : 0, 38, polyline.Elevation);
			foreach (DxfLwPolyline.Vertex v in polyline.Vertices)
			{
				Pairs(10, v.X, 20, v.Y, 42, v.Bulge);
			}
		}

		private void Polyline(DxfEntity polyline, bool closed, bool is3D, List<Point3D> points, List<double> bulges)
		{
			Common("POLYLINE", polyline);
			Pair(66, 1);
			Point(10, new Point3D());
			Pair(70, (closed ? 1 : 0) | (is3D ? 8 : 0));
			for (int i = 0; i < points.Count; i++)
			{
				Common("VERTEX", polyline);
				Point(10, points[i]);
				Pair(42, bulges[i]);
				Pair(70, is3D ? 32 : 0);
			}
			Common("SEQEND", polyline);
		}

		public void Visit(DxfPolyline2D polyline)
		{
			Polyline(polyline, polyline.Closed, false, polyline.Vertices.ConvertAll(v => new Point3D(v.X, v.Y, 0)), polyline.Vertices.ConvertAll(v => v.Bulge));
		}

		public void Visit(DxfPolyline3D polyline)
		{
			Polyline(polyline, polyline.Closed, true, polyline.Vertices.ConvertAll(v => new Point3D(v.X, v.Y, v.Z)), polyline.Vertices.ConvertAll(v => 0.0));
		}

		public void Visit(Dxf3DFace face)
		{
			Common("3DFACE", face);
			for (int i = 0; i < 4; i++)
				Point(10 + i, face.Points[System.Math.Min(i, face.Points.Count - 1)]);
		}

		public void Visit(DxfInsert insert)
		{
			Common("INSERT", insert);
			if (insert.Attributes.Count > 0)
				Pair(66, 1);
			Pair(2, insert.Block.Name);
			Point(10, insert.InsertionPoint);
			Pairs(41, insert.ScaleFactor.X, 42, insert.ScaleFactor.Y, 43, insert.ScaleFactor.Z, 50, Degrees(insert.Rotation));
			foreach (DxfAttribute attribute in insert.Attributes)
				Visit(attribute);
			if (insert.Attributes.Count > 0)
				Common("SEQEND", insert);
		}

		public void Visit(DxfSpline spline)
		{
			Common("SPLINE", spline, "AcDbSpline");
			Pairs(70, 0, 71, 3, 72, 0, 73, 0, 74, spline.FitPoints.Count);
			foreach (Point3D p in spline.FitPoints)
				Point(11, p);
		}
	}
}
