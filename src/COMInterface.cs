/*
 * Reads a DWG or DXF drawing into per-kind entity lists that callers then query one index at a
 * time, and builds a new drawing through a sequence of Write calls. Reading fills static lists on
 * EntityWalker and the layer list here, and the accessors read those lists by index, so
 * ReadDrawing must succeed before any accessor is used. Writing starts with WriteDrawing, which
 * creates the static export model that every later Write call adds to. WriteLayout picks the
 * layout that most entities go into, WriteStartBlock and WriteEndBlock bracket a block that line
 * and text calls go to instead, and WriteDrawingEnd saves the file. The DrawSymbolFunc overloads
 * and DrawBorderFunc instead render a drawing file straight onto a GDI+ Graphics.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;

namespace cadlibwrapper
{
	/// <summary>
	/// One layer's settings, copied out of the imported model so callers can query them by position
	/// without touching the model.
	/// </summary>
	public struct LayerData
	{
		public string name;
		public bool on;
		public WW.Cad.Model.Color color;
		public string ltypeName;
	}

	public class CadLib
	{
		/// <summary>
		/// Filled by ReadDrawing in the order of the model's layer table, so a position here is the
		/// index the layer accessors take.
		/// </summary>
		private static System.Collections.Generic.List<LayerData> layerDataArray = new System.Collections.Generic.List<LayerData>();

		/// <summary>
		/// Target of most Write*Func calls. It stays null until WriteLayout runs, so WriteLayout
		/// must come before any entity is added to a layout.
		/// </summary>
		private static WW.Cad.Model.Objects.DxfLayout currentLayout = null;
		/// <summary>
		/// Set by WriteSymbolFunc on success. WriteAttributeFunc hangs attributes on it, so
		/// attributes must be written right after the symbol they belong to.
		/// </summary>
		private static WW.Cad.Model.Entities.DxfInsert lastDxfInsert = null;
		/// <summary>
		/// Non-null only between WriteStartBlock and WriteEndBlock. While it is set, WriteLineFunc
		/// and WriteTextFunc add to this block instead of the layout, while the other write calls
		/// still add to the layout.
		/// </summary>
		private static WW.Cad.Model.Tables.DxfBlock currentBlock = null;

		// IMPORT

		private static WW.Cad.Model.DxfModel modelImport;
		/// <summary>
		/// Created by WriteDrawing and saved by WriteDrawingEnd. Every Write call in between adds
		/// layers, line types, blocks or entities to it.
		/// </summary>
		private static WW.Cad.Model.DxfModel modelExport;

		/// <summary>
		/// Output path kept by WriteDrawing for WriteDrawingEnd. ReadDrawing's parameter of the
		/// same name shadows this field and does not change it.
		/// </summary>
		private static string drawingName;

		/// <summary>
		/// Empties every entity list and the layer list. ReadDrawing calls it after a successful
		/// parse so that a second read replaces the earlier results instead of appending to them.
		/// </summary>
		public static bool ResetArrays()
		{
			EntityWalker.pointArray.Clear();
			EntityWalker.lwpolylineArray.Clear();
			EntityWalker.polyline2dArray.Clear();
			EntityWalker.polyline3dArray.Clear();
			EntityWalker.lineArray.Clear();
			EntityWalker.circleArray.Clear();
			EntityWalker.arcArray.Clear();
			EntityWalker.textArray.Clear();
			EntityWalker.faceArray.Clear();
			EntityWalker.mTextArray.Clear();
			EntityWalker.notImplementedArray.Clear();
			EntityWalker.insertArray.Clear();
			layerDataArray.Clear();
			return true;
		}

		public static int numberLayers()
		{
			return layerDataArray.Count;
		}
		/// <summary>
		/// The layer accessors index layerDataArray directly, so a position outside 0 to
		/// numberLayers()-1 throws ArgumentOutOfRangeException.
		/// </summary>
		public static string layerName(int pos)
		{
			return layerDataArray[pos].name;
		}
		public static bool layerOn(int pos)
		{
			return layerDataArray[pos].on;
		}
		public static int layerColor(int pos)
		{
			WW.Cad.Model.Color c = layerDataArray[pos].color;
			// Packs the colour with red in the low byte. For example R=10, G=20, B=30 gives 10 +
			// 5120 + 1966080 = 1971210, which is the same layout that getDxfColorValue unpacks.
			return c.R + c.G * 256 + c.B * 256 * 256;
		}
		public static string layerLtypeName(int pos)
		{
			return layerDataArray[pos].ltypeName;
		}

		public static int NumberNotImplemented()
		{
			return EntityWalker.notImplementedArray.Count;
		}

		public static int NotImplementedData(int num, ref string str)
		{
			// The stored entry is cast to string and handed back through str. The return value is
			// always 1, and a bad index throws instead of returning.
			str = (string)EntityWalker.notImplementedArray[num];
			return 1;
		}

		public static int numberPoints()
		{
			return EntityWalker.pointArray.Count;
		}

		/// <summary>
		/// Each polyline kind is read with four calls: the count, then for each polyline its vertex
		/// count, its closed flag, and each of its vertices by index.
		/// </summary>
		public static int lwpolylineArrayNum()
		{
			return EntityWalker.lwpolylineArray.Count;
		}

		public static int lwpolylineVertexNum(int pos)
		{
			return EntityWalker.lwpolylineArray[pos].Vertices.Count;
		}

		public static int lwpolylineData(int lineNum, ref bool isClosed)
		{
			WW.Cad.Model.Entities.DxfLwPolyline poly = EntityWalker.lwpolylineArray[lineNum];
			isClosed = poly.Closed;
			return 1;
		}

		public static int lwpolylineVertex(int lineNum, int vertNum, ref string layerName, ref double x, ref double y, ref double z, ref double bulge)
		{

			WW.Cad.Model.Entities.DxfLwPolyline poly = EntityWalker.lwpolylineArray[lineNum];
			WW.Cad.Model.Entities.DxfLwPolyline.Vertex vertex = poly.Vertices[vertNum];


			// The layer name is the polyline's own, so it is the same for every vertex of one
			// polyline.
			layerName = poly.Layer.Name;
			x = vertex.X;
			y = vertex.Y;
			// z is the polyline's Elevation, so every vertex of one lightweight polyline reports
			// the same height.
			z = poly.Elevation;
			bulge = vertex.Bulge;
			return 1;
		}

		public static int polyline2dArrayNum()
		{
			return EntityWalker.polyline2dArray.Count;
		}

		public static int polyline2dVertexNum(int pos)
		{
			return EntityWalker.polyline2dArray[pos].Vertices.Count;
		}

		public static int polyline2dData(int lineNum, ref bool isClosed)
		{
			WW.Cad.Model.Entities.DxfPolyline2D poly = EntityWalker.polyline2dArray[lineNum];
			isClosed = poly.Closed;
			return 1;
		}

		public static int polyline2dVertex(int lineNum, int vertNum, ref string layerName, ref double x, ref double y, ref double z, ref double bulge)
		{

			WW.Cad.Model.Entities.DxfPolyline2D poly = EntityWalker.polyline2dArray[lineNum];
			layerName = poly.Layer.Name;
			x = poly.Vertices[vertNum].X;
			y = poly.Vertices[vertNum].Y;
			// Vertices of a 2D polyline are reported at height 0 whatever their stored elevation,
			// and the bulge comes from each vertex.
			z = 0;
			bulge = poly.Vertices[vertNum].Bulge;
			return 1;
		}

		public static int polyline3dArrayNum()
		{
			return EntityWalker.polyline3dArray.Count;
		}

		public static int polyline3dVertexNum(int pos)
		{
			return EntityWalker.polyline3dArray[pos].Vertices.Count;
		}

		public static int polyline3dData(int lineNum, ref bool isClosed)
		{
			WW.Cad.Model.Entities.DxfPolyline3D poly = EntityWalker.polyline3dArray[lineNum];
			isClosed = poly.Closed;
			return 1;
		}

		public static int polyline3dVertex(int lineNum, int vertNum, ref string layerName, ref double x, ref double y, ref double z, ref double bulge)
		{

			WW.Cad.Model.Entities.DxfPolyline3D poly = EntityWalker.polyline3dArray[lineNum];

			layerName = poly.Layer.Name;
			x = poly.Vertices[vertNum].X;
			y = poly.Vertices[vertNum].Y;
			z = poly.Vertices[vertNum].Z;
			// No bulge is read from 3D polyline vertices, so 0 is always returned for it.
			bulge = 0;
			return 1;
		}

		public static int lineArrayNum()
		{
			return EntityWalker.lineArray.Count;
		}

		public static int lineData(int lineNum, ref string layerName, ref double x0, ref double y0, ref double z0, ref double x1, ref double y1, ref double z1)
		{

			WW.Cad.Model.Entities.DxfLine line = EntityWalker.lineArray[lineNum];

			layerName = line.Layer.Name;
			x0 = line.Start.X;
			y0 = line.Start.Y;
			z0 = line.Start.Z;
			x1 = line.End.X;
			y1 = line.End.Y;
			z1 = line.End.Z;
			return 1;
		}

		/// <summary>
		/// X, Y and Z of the point position are returned as east, north and height.
		/// </summary>
		public static int pointData(int pos, ref string layerName, ref double east, ref double north, ref double height)
		{
			WW.Cad.Model.Entities.DxfPoint pt = EntityWalker.pointArray[pos];
			WW.Math.Point3D pos1 = pt.Position;
			east = pos1.X;
			north = pos1.Y;
			height = pos1.Z;
			layerName = pt.Layer.Name;
			return 1;
		}

		//
		// Circles - xCenter,yCenter,xStart,yStart
		//
		public static int numberCircles()
		{
			return EntityWalker.circleArray.Count;
		}

		public static int circleData(int pos, ref string layerName, ref double xc, ref double yc, ref double xs, ref double ys)
		{
			WW.Cad.Model.Entities.DxfCircle circle = EntityWalker.circleArray[pos];
			WW.Math.Point3D center = circle.Center;
			double radius = circle.Radius;

			layerName = circle.Layer.Name;

			xc = center.X;
			yc = center.Y;
			// A circle is handed back as its centre and a start point straight above the centre.
			// For example, centre (2,3) with radius 5 gives a start of (2,8).
			xs = xc;
			ys = yc + radius;
			return 1;
		}

		//
		// Arcs - xCenter,yCenter,xStart,yStart,xEnd,yEnd
		//
		public static int numberArcs()
		{
			return EntityWalker.arcArray.Count;
		}

		public static int arcData(int pos, ref string layerName, ref double xs, ref double ys, ref double xc, ref double yc, ref double xe, ref double ye)
		{
			WW.Cad.Model.Entities.DxfArc arc = EntityWalker.arcArray[pos];
			WW.Math.Point3D center = arc.Center;
			// The arc's centre, radius and start and end angles feed a 2D arc so that its end
			// points can be computed. Only X and Y are returned, and the centre's Z is dropped.
			// The ref parameters come in start, centre, end order.
			WW.Math.Geometry.Arc2D arc2D = new WW.Math.Geometry.Arc2D(center.X, center.Y, arc.Radius, arc.StartAngle,
				arc.EndAngle);

			layerName = arc.Layer.Name;

			xc = center.X;
			yc = center.Y;
			WW.Math.Point2D ps = arc2D.GetStartPoint();
			WW.Math.Point2D pe = arc2D.GetEndPoint();

			xs = ps.X;
			ys = ps.Y;
			xe = pe.X;
			ye = pe.Y;

			return 1;
		}

		//
		// Text - x,y,height,angle,textString
		//
		public static int numberTexts()
		{
			return EntityWalker.textArray.Count;
		}

		public static int textData(int pos, ref string textString, ref double textSize, ref double textAngle, ref double x, ref double y, ref double z)
		{
			WW.Cad.Model.Entities.DxfText text = EntityWalker.textArray[pos];

			// The position comes from AlignmentPoint1. Rotation is returned exactly as stored on
			// the entity, without undoing the tenths-of-a-degree conversion that WriteTextFunc
			// applies.
			textString = text.Text;
			textSize = text.Height;
			textAngle = text.Rotation;
			x = text.AlignmentPoint1.X;
			y = text.AlignmentPoint1.Y;
			z = text.AlignmentPoint1.Z;
			return 1;
		}

		//
		// MText - x,y,height,textString
		//
		public static int numberMTexts()
		{
			return EntityWalker.mTextArray.Count;
		}

		public static int mTextData(int pos, ref string textString, ref double textSize, ref double x, ref double y, ref double z)
		{
			WW.Cad.Model.Entities.DxfMText text = EntityWalker.mTextArray[pos];

			// Multiline text reports no rotation, only its text, height and insertion point.
			textString = text.Text;
			textSize = text.Height;
			x = text.InsertionPoint.X;
			y = text.InsertionPoint.Y;
			z = text.InsertionPoint.Z;
			return 1;
		}
		public static int numberInserts()
		{
			return EntityWalker.insertArray.Count;
		}

		public static int insertData(int pos, ref string layer, ref string name, ref double x, ref double y, ref double z, ref double scale, ref double rotation)
		{
			WW.Cad.Model.Entities.DxfInsert ins = EntityWalker.insertArray[pos];
			layer = ins.Layer.Name;
			name = ins.Block.Name;
			x = ins.InsertionPoint.X;
			y = ins.InsertionPoint.Y;
			z = ins.InsertionPoint.Z;
			WW.Math.Vector3D factor = ins.ScaleFactor;
			// Only the X scale factor is returned, so a non-uniform Y or Z scale is not reported.
			scale = factor.X;
			rotation = ins.Rotation;
			return 1;
		}

		public static int numberFaces()
		{
			return EntityWalker.faceArray.Count;
		}

		public static int faceData(int pos, ref double x0, ref double y0, ref double z0,
			ref double x1, ref double y1, ref double z1,
			ref double x2, ref double y2, ref double z2,
			ref double x3, ref double y3, ref double z3)
		{
			System.Collections.Generic.List<WW.Math.Point3D> points = EntityWalker.faceArray[pos].Points;
			for (int i = 0; i < points.Count; i++)
			{
				if (i == 0)
				{
					// The first point is also copied into the fourth slot. A three-point face
					// therefore reports point 0 as its fourth corner, and a fourth point
					// overwrites that slot. With fewer than three points, the remaining ref values
					// keep whatever the caller passed in.
					x3 = x0 = points[i].X;
					y3 = y0 = points[i].Y;
					z3 = z0 = points[i].Z;
				}
				else if (i == 1)
				{
					x1 = points[i].X;
					y1 = points[i].Y;
					z1 = points[i].Z;
				}
				else if (i == 2)
				{
					x2 = points[i].X;
					y2 = points[i].Y;
					z2 = points[i].Z;
				}
				else if (i == 3)
				{
					x3 = points[i].X;
					y3 = points[i].Y;
					z3 = points[i].Z;
				}
			}
			return 1;
		}

		//
		// Read drawing from file, fill arrays with extracted info
		//
		public bool ReadDrawing(string drawingName)
		{
			// Returns false, after showing a message box, when the file cannot be parsed. In that
			// case the earlier lists are kept, because they are cleared only after a successful
			// parse.
			EntityWalker ew;
			// Parse file
			try
			{
				// A case-insensitive ".dwg" extension selects the DWG reader. Any other extension,
				// or none, is read as DXF.
				if (string.Compare(Path.GetExtension(drawingName), ".dwg", true) == 0)
					modelImport = WW.Cad.IO.DwgReader.Read(drawingName);
				else
					modelImport = WW.Cad.IO.DxfReader.Read(drawingName);
			}
			catch (Exception ex)

			{
				MessageBox.Show("Error occurred: " + ex.Message);
				return false;
			}

			ResetArrays();

			// Every layer is recorded, including the ones that are off, with the on flag carrying
			// the state.
			int layerCount = modelImport.Layers.Count();
			for (int i = 0; i < layerCount; i++)
			{
				WW.Cad.Model.Tables.DxfLayer l = modelImport.Layers[i];
				LayerData ld;
				ld.name = l.Name;
				ld.on = l.Enabled;
				ld.color = l.Color;
				ld.ltypeName = l.LineType.Name;
				layerDataArray.Add(ld);
			}

			ew = new EntityWalker();

			foreach (WW.Cad.Model.Entities.DxfEntity e in modelImport.Entities)
			{
				// Entities on a disabled layer are skipped entirely, so they appear in none of the
				// per-kind lists even though their layer is listed.
				if (e.Layer.Enabled == false)
					continue;
				// The walker visits each entity of the model's top-level entity collection. The
				// per-kind lists that the accessors read live on EntityWalker.
				e.Accept(ew);
			}
			return true;
		}


		public bool WriteDrawing(string name, int fileType, int version, int units)
		{
			// Must be the first write call, because every later Write method works on modelExport.
			drawingName = name;

			// The export model is always created at this fixed DXF version. The target format is
			// chosen only by the file extension in WriteDrawingEnd.
			modelExport = new WW.Cad.Model.DxfModel(WW.Cad.Model.DxfVersion.Dxf15);

			modelExport.MLeaderStyles.Clear();
			WW.Cad.Model.DxfHeader h = modelExport.Header;
			// A units value of 0 selects metres, and any other value selects feet.
			if (units == 0)
				h.InsUnits = WW.Cad.Model.DrawingUnits.Meters;
			else
				h.InsUnits = WW.Cad.Model.DrawingUnits.Feet;

			WW.Cad.Model.Objects.DxfDictionaryEntryCollection d = modelExport.DictionaryRoot.Entries;
			for (int i = 0; i < d.Count; i++)
			{
				// Only the first entry whose ToString is "ACAD_IMAGE_DICT" is removed. The break
				// matters, because RemoveAt shifts the later entries down one index.
				if (d[i].ToString() == "ACAD_IMAGE_DICT")
				{
					d.RemoveAt(i);
					break;
				}
			}
			return true;
		}



		public bool WriteDrawingEnd()
		{
			// The view is zoomed to the extents before saving so that the stored view covers every
			// entity added.
			modelExport.ZoomExtents();
			try
			{
				// A name whose extension is .dwg, in any case, is written as DWG. Every other name
				// is written as DXF.
				if (string.Compare(Path.GetExtension(drawingName), ".dwg", true) == 0)
					WW.Cad.IO.DwgWriter.Write(drawingName, modelExport);
				else
					WW.Cad.IO.DxfWriter.Write(drawingName, modelExport);
			}
			catch (System.IO.DirectoryNotFoundException ex)
			{
				// DirectoryNotFoundException derives from IOException, so its catch has to come
				// before the IOException one to be reached.
				MessageBox.Show(ex.Message);
				return false;
			}
			catch (System.IO.IOException ex)
			{
				MessageBox.Show(ex.Message);
				return false;
			}
			catch (WW.Cad.Base.DxfException ex)
			{
				// A DxfException's text is built from its main message plus one line for each
				// attached message, separated by CR LF.
				string s = ex.Message;
				s += "\r\n";
				WW.Cad.Base.DxfMessage[] messages = ex.Messages;
				if (messages != null)
				{
					for (int i = 0; i < messages.Length; i++)
					{
						WW.Cad.Base.DxfMessage m = messages[i];
						s += m.ToString();
						s += "\r\n";
					}
				}
				MessageBox.Show(s);
				return false;
			}
			return true;
		}

		WW.Cad.Model.Tables.DxfLayer getDxfLayer(string layerName)
		{
			// See if owner already exists
			try
			{
				// Any exception from the name lookup is treated as "not found", which then creates
				// the layer with default settings and adds it to the model.
				return modelExport.Layers[layerName];
			}
			catch (Exception )
			{
			}

			WW.Cad.Model.Tables.DxfLayer layer = new WW.Cad.Model.Tables.DxfLayer(layerName);
			modelExport.Layers.Add(layer);
			return layer;
		}

		WW.Cad.Model.Entities.EntityColor getDxfColorValue(int color)
		{
			// Unpacks the same red-low layout as layerColor. For example, 1971210 gives r=10,
			// g=20, b=30. Bits above the low 24 are masked away.
			int r = color & 0xFF;
			int g = (color & 0xFF00) / 256;
			int b = (color & 0xFF0000) / (256 * 256);

			// Pure black (0) is written as white 255,255,255.
			if (r == 0 && g == 0 && b == 0)  // skip Black
				r = g = b = 255;

			return WW.Cad.Model.Entities.EntityColor.CreateFromRgb((byte)r, (byte)g, (byte)b);
		}

		WW.Cad.Model.Tables.DxfLineType getDxfLineType(string lineTypeString)
		{
			// See if owner already exists
			try
			{
				// Works like getDxfLayer: a lookup that throws falls through to creating a new
				// line type under that name and adding it to the model.
				return modelExport.LineTypes[lineTypeString];
			}
			catch (Exception )
			{
			}

			WW.Cad.Model.Tables.DxfLineType lineType = new WW.Cad.Model.Tables.DxfLineType(lineTypeString, 1.0, -1.0);
			modelExport.LineTypes.Add(lineType);
			return lineType;
		}

		public bool WriteLayout(bool modelSpace, int page, int xExtents, int yExtents)
		{
			if (modelSpace == true )
			{
				// In model space the page number is ignored.
				currentLayout = modelExport.ModelLayout;
			}
			else
			{
				if (page == 1)
				{
					// Page 1 reuses the model's active layout and sets its plot paper units to
					// millimetres.
					currentLayout = modelExport.ActiveLayout;
					currentLayout.PlotPaperUnits = WW.Cad.Model.Objects.PlotPaperUnits.Milimeters;
				}
				else
				{
					// For example, page 3 gives a layout named "layout3". If adding it throws,
					// entities go to the active layout instead.
					string layoutName = string.Format("layout{0}", page);
					WW.Cad.Model.Objects.DxfLayout l = new WW.Cad.Model.Objects.DxfLayout(layoutName);
					try
					{
						modelExport.Layouts.Add(l);
						currentLayout = l;
					}
					catch (Exception )
					{
						currentLayout = modelExport.ActiveLayout;
					}
				}
			}
			return true;
		}

		public bool WriteAcadOptions(string acadOptions)
		{

			WW.Cad.Model.DxfModel acadModel;
			try
			{
				// The options file is always read with the DWG reader, whatever its extension. An
				// unreadable file returns false without changing anything.
				acadModel = WW.Cad.IO.DwgReader.Read(acadOptions);
			}
			catch (Exception )
			{
				return false;
			}

			WW.Cad.Model.CloneContext cloneContext;
			// The context records each clone so that ResolveReferences at the end can point cloned
			// objects at their cloned counterparts. This is why it runs only after all clones are
			// made.
			cloneContext = new WW.Cad.Model.CloneContext(acadModel, modelExport,
				  WW.Cad.Model.ReferenceResolutionType.OnlyResolveReferencesToCloned);

			foreach (WW.Cad.Model.Tables.DxfLineType lineType in acadModel.LineTypes)
			{
				WW.Cad.Model.Tables.DxfLineType ltype = (WW.Cad.Model.Tables.DxfLineType)lineType.Clone(cloneContext);
				try
				{
					// A line type that cannot be added is skipped silently, so a name the export
					// model already has keeps its existing definition.
					modelExport.LineTypes.Add(ltype);
				}
				catch (Exception )
				{
				}
			}

			foreach (WW.Cad.Model.Tables.DxfTextStyle textStyle in acadModel.TextStyles)
			{
				// Styles with an empty name are not copied.
				if (textStyle.Name == "")
					continue;

				// See if owner already exists
				bool found = false;
				for (int i = 0; i < modelExport.TextStyles.Count; i++)
				{
					// Names are compared case-insensitively by upper-casing both sides, so
					// "Standard" and "STANDARD" count as the same style.
					if (modelExport.TextStyles[i].Name.ToUpper() == textStyle.Name.ToUpper())
					{
						found = true;
						break;
					}
				}

				// Skip if found
				if (found == true)
					continue;

				WW.Cad.Model.Tables.DxfTextStyle style = (WW.Cad.Model.Tables.DxfTextStyle)textStyle.Clone(cloneContext);
				try
				{
					modelExport.TextStyles.Add(style);
				}
				catch (Exception )
				{
				}
			}
			cloneContext.ResolveReferences();
			return true;
		}

		public bool WriteBorderFunc(string borderName, List<string> inList, List<string> outList)
		{
			WW.Cad.Model.DxfModel borderModel;
			try
			{
				// Like WriteAcadOptions, the border is always read as DWG, and a read failure
				// returns false. Its layers, line types, text styles and entities are then cloned
				// into the export model, and any table entry that fails to add is skipped.
				borderModel = WW.Cad.IO.DwgReader.Read(borderName);
			}
			catch (Exception )
			{
				return false;
			}

			WW.Cad.Model.CloneContext cloneContext;
			cloneContext = new WW.Cad.Model.CloneContext(borderModel, modelExport,
				  WW.Cad.Model.ReferenceResolutionType.OnlyResolveReferencesToCloned);

			foreach (WW.Cad.Model.Tables.DxfLayer layer in borderModel.Layers)
			{
				WW.Cad.Model.Tables.DxfLayer l = (WW.Cad.Model.Tables.DxfLayer)layer.Clone(cloneContext);
				try
				{
					modelExport.Layers.Add(l);
				}
				catch (Exception )
				{
				}
			}

			foreach (WW.Cad.Model.Tables.DxfLineType lineType in borderModel.LineTypes)
			{
				WW.Cad.Model.Tables.DxfLineType ltype = (WW.Cad.Model.Tables.DxfLineType)lineType.Clone(cloneContext);
				try
				{
					modelExport.LineTypes.Add(ltype);
				}
				catch (Exception )
				{
				}
			}

			foreach (WW.Cad.Model.Tables.DxfTextStyle textStyle in borderModel.TextStyles)
			{
				WW.Cad.Model.Tables.DxfTextStyle style = (WW.Cad.Model.Tables.DxfTextStyle)textStyle.Clone(cloneContext);
				try
				{
					modelExport.TextStyles.Add(style);
				}
				catch (Exception )
				{
				}
			}

			foreach (WW.Cad.Model.Entities.DxfEntity entity in borderModel.Entities)
			{
				WW.Cad.Model.Entities.DxfEntity e = (WW.Cad.Model.Entities.DxfEntity)entity.Clone(cloneContext);
				try  // Test for DxfText
				{
					// The cast throws for anything that is not DxfText, which sends that entity to
					// the catch and adds it unchanged. Each entity is added to currentLayout
					// exactly once, never to a block.
					WW.Cad.Model.Entities.DxfText text = (WW.Cad.Model.Entities.DxfText)e;
					string textStr = text.Text;
					// The upper-cased text is compared with each inList entry, so only upper-case
					// entries can match. Text that matches nothing keeps its original case.
					textStr = textStr.ToUpper();
					for (int i = 0; i < inList.Count; i++)
					{
						// textStr takes on the replacement, so later entries compare against the
						// replaced text. With inList ["DATE","X"] and outList ["X","Y"], "date"
						// ends up as "Y". outList needs an entry at each matched index.
						if (textStr == inList[i])
						{
							textStr = outList[i];
							text.Text = textStr;
						}
					}
					currentLayout.Entities.Add(text);
				}
				catch (Exception )
				{
					currentLayout.Entities.Add(e);
				}
			}

			// References are resolved after every table entry and entity has been cloned.
			cloneContext.ResolveReferences();
			return true;
		}

		public bool WriteLayerFunc(string layerName, int color, string ltypeName)
		{
			// A layer that exists already (made by an earlier entity or a border) gets the colour
			// and line type too.
			WW.Cad.Model.Tables.DxfLayer layer = getDxfLayer(layerName);
			// The colour goes through getDxfColorValue, so black becomes white on the layer too.
			WW.Cad.Model.Entities.EntityColor c = getDxfColorValue(color);
			layer.Color = WW.Cad.Model.Color.CreateFromRgb(c.R, c.G, c.B);

			for (int i = 0; i < modelExport.LineTypes.Count; i++)
			{
				// The line type is matched case-insensitively against the line types already in
				// the export model. When none matches, the layer keeps its current line type.
				if (modelExport.LineTypes[i].Name.ToUpper() == ltypeName.ToUpper())
				{
					layer.LineType = modelExport.LineTypes[i];
					break;
				}
			}
			return true;
		}

		public bool WritePointFunc(string layerName, int color, double x, double y, double z)
		{
			WW.Cad.Model.Entities.DxfPoint point;
			point = new WW.Cad.Model.Entities.DxfPoint(x, y, z);
			// Like every other entity writer, this uses getDxfLayer, so the first use of a layer
			// name creates that layer with default settings.
			point.Layer = getDxfLayer(layerName);
			point.Color = getDxfColorValue(color);
			currentLayout.Entities.Add(point);
			return true;
		}

		public bool WriteArcFunc(string layerName, int color, int dir, double xs, double ys, double xc, double yc, double xe, double ye)
		{
			// If the start and end points lie within 0.001 of each other, the arc is written as a
			// full circle. The radius is always the distance from the centre to the start point,
			// so the end point only sets a direction.
			if (Math.Sqrt((xe - xs) * (xe - xs) + (ye - ys) * (ye - ys)) < 0.001)
			{
				WW.Math.Point2D center = new WW.Math.Point2D(xc, yc);
				double Radius = Math.Sqrt((xc - xs) * (xc - xs) + (yc - ys) * (yc - ys));
				WW.Cad.Model.Entities.DxfCircle circle = new WW.Cad.Model.Entities.DxfCircle(center, Radius);
				circle.Layer = getDxfLayer(layerName);
				circle.Color = getDxfColorValue(color);
				currentLayout.Entities.Add(circle);
			}
			else
			{
				WW.Math.Point3D center = new WW.Math.Point3D(xc, yc, 0.0);
				double Radius = Math.Sqrt((xc - xs) * (xc - xs) + (yc - ys) * (yc - ys));
				double StartAngle = 0;
				double EndAngle = 0;
				// The angles come from Atan2 in radians, between -pi and pi. With dir 1 the points
				// are swapped: for centre (0,0), start (1,0) and end (0,1), dir 0 gives start 0
				// and end pi/2, while dir 1 gives start pi/2 and end 0, which is the other three
				// quarters of the circle for a counterclockwise DXF arc.
				if (dir == 1)
				{
					WW.Math.Point2D p1 = new WW.Math.Point2D(xc, yc);
					WW.Math.Vector2D v1 = new WW.Math.Point2D(xe, ye) - p1;
					StartAngle = Math.Atan2(v1.Y, v1.X);
					WW.Math.Vector2D v2 = new WW.Math.Point2D(xs, ys) - p1;
					EndAngle = Math.Atan2(v2.Y, v2.X);
				}
				else
				{
					WW.Math.Point2D p1 = new WW.Math.Point2D(xc, yc);
					WW.Math.Vector2D v2 = new WW.Math.Point2D(xe, ye) - p1;
					EndAngle = Math.Atan2(v2.Y, v2.X);
					WW.Math.Vector2D v1 = new WW.Math.Point2D(xs, ys) - p1;
					StartAngle = Math.Atan2(v1.Y, v1.X);
				}

				WW.Cad.Model.Entities.DxfArc arc = new WW.Cad.Model.Entities.DxfArc(center, Radius, StartAngle, EndAngle);
				arc.Layer = getDxfLayer(layerName);
				arc.Color = getDxfColorValue(color);
				currentLayout.Entities.Add(arc);
			}
			return true;
		}

		public bool WriteFaceFunc(string layerName, int color, double x0, double y0, double h0, double x1, double y1, double h1, double x2, double y2, double h2, double x3, double y3, double h3)
		{
			WW.Math.Point3D p0 = new WW.Math.Point3D(x0, y0, h0);
			WW.Math.Point3D p1 = new WW.Math.Point3D(x1, y1, h1);
			WW.Math.Point3D p2 = new WW.Math.Point3D(x2, y2, h2);
			WW.Math.Point3D p3 = new WW.Math.Point3D(x3, y3, h3);
			// The four corners are written in the order given, with the h values as their heights.
			WW.Cad.Model.Entities.Dxf3DFace face = new WW.Cad.Model.Entities.Dxf3DFace(p0, p1, p2, p3);
			face.Layer = getDxfLayer(layerName);
			face.Color = getDxfColorValue(color);
			currentLayout.Entities.Add(face);
			return true;
		}

		public bool WriteLineFunc(string layerName, int color, string ltype, int lscale, double x0, double y0, double h0, double x1, double y1, double h1)
		{
			// A height whose magnitude is above 1.0E+10 is written as 0.
			if (Math.Abs(h0) > 1.0E+10)
				h0 = 0;
			if (Math.Abs(h1) > 1.0E+10)
				h1 = 0;
			WW.Math.Point3D p0 = new WW.Math.Point3D(x0, y0, h0);
			WW.Math.Point3D p1 = new WW.Math.Point3D(x1, y1, h1);
			WW.Cad.Model.Entities.DxfLine line = new WW.Cad.Model.Entities.DxfLine(p0, p1);
			line.Layer = getDxfLayer(layerName);
			line.Color = getDxfColorValue(color);
			line.LineType = getDxfLineType(ltype);
			// While a block is open the line goes into that block. Otherwise it goes into the
			// current layout.
			if (currentBlock != null)
				currentBlock.Entities.Add(line);
			else
				currentLayout.Entities.Add(line);
			return true;
		}

		public bool WriteSplineFunc(string layerID, int color, string ltype, int lscale, List<double> x, List<double> y, List<double> z, List<double> Bulge)
		{
			WW.Cad.Model.Entities.DxfSpline spline = new WW.Cad.Model.Entities.DxfSpline();
			spline.Layer = getDxfLayer(layerID);
			spline.Color = getDxfColorValue(color);
			spline.LineType = getDxfLineType(ltype);
			// Each index of x becomes a fit point, so y and z need at least as many entries as x.
			for (int i = 0; i < x.Count; i++)
				spline.FitPoints.Add(new WW.Math.Point3D(x[i], y[i], z[i]));
			currentLayout.Entities.Add(spline);
			return true;
		}

		public bool WritePolyline2DFunc(string layerName, int color, string ltype, int lscale, List<double> x, List<double> y, List<double> Bulge)
		{
			WW.Cad.Model.Entities.DxfPolyline2D poly = new WW.Cad.Model.Entities.DxfPolyline2D();
			poly.Layer = getDxfLayer(layerName);
			poly.Color = getDxfColorValue(color);
			poly.LineType = getDxfLineType(ltype);
			// Bulge is read at every index of x, so it must be at least as long as x and y.
			for (int i = 0; i < x.Count; i++)
			{
				WW.Cad.Model.Entities.DxfVertex2D v = new WW.Cad.Model.Entities.DxfVertex2D(new WW.Math.Point2D(x[i], y[i]));
				v.Bulge = Bulge[i];
				poly.Vertices.Add(v);
			}

			currentLayout.Entities.Add(poly);
			return true;
		}

		public bool WritePolyline3DFunc(string layerID, int color, string ltype, int lscale, List<double> x, List<double> y, List<double> z, List<double> Bulge)
		{
			WW.Cad.Model.Entities.DxfPolyline3D poly = new WW.Cad.Model.Entities.DxfPolyline3D();
			poly.Layer = getDxfLayer(layerID);
			poly.Color = getDxfColorValue(color);
			poly.LineType = getDxfLineType(ltype);
			// Each vertex is built from the x, y and z at the same index. The y and z lists must
			// be at least as long as x.
			for (int i = 0; i < x.Count; i++)
			{
				WW.Cad.Model.Entities.DxfVertex3D v = new WW.Cad.Model.Entities.DxfVertex3D(new WW.Math.Point3D(x[i], y[i], z[i]));
				poly.Vertices.Add(v);
			}
			currentLayout.Entities.Add(poly);
			return true;
		}

		public bool WriteTextFunc(string layerID, int color, int justification, int vertalignment, string fontStr, string textStr, double height, double ang, double x, double y, double z)
		{
			int minWidth = 10000;
			int bestStyle = -1;
			// Picks the text style whose upper-cased name contains fontStr upper-cased, preferring
			// the shortest such name. For example, "arial" with styles ARIAL_BOLD and ARIAL picks
			// ARIAL. Ties keep the earlier style, and an empty fontStr matches every style.
			for (int i = 0; i < modelExport.TextStyles.Count; i++)
			{
				string fontName = modelExport.TextStyles[i].Name;
				fontName = fontName.ToUpper();
				string fontTest = fontStr.ToUpper();
				if (fontName.Contains(fontTest))
				{
					if (fontName.Count() < minWidth)
					{
						bestStyle = i;
						minWidth = fontName.Count();
					}
				}
			}

			if (Math.Abs(z) > 1.0E+10)
				z = 0;
			WW.Math.Point3D pos = new WW.Math.Point3D(x, y, z);

			WW.Cad.Model.Entities.DxfText text = new WW.Cad.Model.Entities.DxfText(textStr, pos, height);
			text.Layer = getDxfLayer(layerID);
			text.Color = getDxfColorValue(color);
			// The second alignment point is set to the same position that was passed to the
			// constructor.
			text.AlignmentPoint2 = pos;

			if (bestStyle != -1)
				text.Style = modelExport.TextStyles[bestStyle];
			
			// Justification 1 is centre, 2 is right, and any other value is left. A vertalignment
			// outside 0 to 3 leaves the vertical alignment as the constructor set it.
			if (justification == 1)
				text.HorizontalAlignment = WW.Cad.Model.Entities.TextHorizontalAlignment.Center;
			else if (justification == 2)
				text.HorizontalAlignment = WW.Cad.Model.Entities.TextHorizontalAlignment.Right;
			else
				text.HorizontalAlignment = WW.Cad.Model.Entities.TextHorizontalAlignment.Left;
			if (vertalignment == 0)
				text.VerticalAlignment = WW.Cad.Model.Entities.TextVerticalAlignment.Bottom;
			else if (vertalignment == 1)
				text.VerticalAlignment = WW.Cad.Model.Entities.TextVerticalAlignment.Baseline;
			else if (vertalignment == 2)
				text.VerticalAlignment = WW.Cad.Model.Entities.TextVerticalAlignment.Middle;
			else if (vertalignment == 3)
				text.VerticalAlignment = WW.Cad.Model.Entities.TextVerticalAlignment.Top;

			// ang arrives in tenths of a degree and is negated before being converted to radians.
			// For example, 900 becomes 90 degrees, then -90, then -pi/2.
			ang = ang / 10;
			ang = -ang;
			text.Rotation = ang * Math.PI / 180;

			// Add test for control points ( # at the beginning count as station.

			if ((text.Text.IndexOf('#') == 0) && (text.Text.Length > 0))
			{
				// The leading '#' is dropped, and a circle is made around the text's bounds, with
				// the centre moved into drawing coordinates by the text transform. For example, a
				// box 4 wide and 1 high gives r=4 and a circle radius of 2.8.
				text.Text = text.Text.Substring(1);
				WW.Math.Point2D center = text.TextBounds.Center;
				WW.Math.Matrix4D transform = text.Transform;
				center = transform.TransformTo2D(center);

				double r = text.BoxWidth;                  // text width
				if (text.BoxHeight > r)
					r = text.BoxHeight;                  // text height

				WW.Cad.Model.Entities.DxfCircle circle = new WW.Cad.Model.Entities.DxfCircle(center, r * 0.7);

				// Inside a block only the text is added, and the circle is not written.
				if (currentBlock != null)
					currentBlock.Entities.Add(text);
				else
				{
					currentLayout.Entities.Add(text);
					currentLayout.Entities.Add(circle);
				}
			}
			else if (currentBlock != null)
				currentBlock.Entities.Add(text);
			else
				currentLayout.Entities.Add(text);
			return true;
		}

		public bool WriteAttributeFunc(string headerName, string layerID, int color, string fontStr, string textStr, double height, double ang, double x, double y, double z)
		{
			if (Math.Abs(z) > 1.0E+10)
				z = 0;
			WW.Math.Point3D pos = new WW.Math.Point3D(x, y, z);
			WW.Cad.Model.Entities.DxfAttributeDefinition def = new WW.Cad.Model.Entities.DxfAttributeDefinition();
			// Each attribute gets its own new definition whose tag is headerName.
			def.TagString = headerName;

			WW.Cad.Model.Entities.DxfAttribute attribute = new WW.Cad.Model.Entities.DxfAttribute(def);
			attribute.Text = textStr;
			attribute.AlignmentPoint1 = pos;
			attribute.Height = height;
			attribute.Layer = getDxfLayer(layerID);
			attribute.Color = getDxfColorValue(color);
			// Rotation uses the same tenths-of-a-degree, negated conversion as WriteTextFunc.
			ang = ang / 10;
			ang = -ang;
			attribute.Rotation = ang * Math.PI / 180;

			// If no symbol has been inserted yet, the attribute is built but attached to nothing.
			if (lastDxfInsert != null)
				lastDxfInsert.Attributes.Add(attribute);
			return true;
		}

		public bool WriteBlocksFunc(string strPath, string strName)
		{
			// The block name is upper-cased with ".DWG" removed anywhere it appears. The file name
			// is lower-cased, given ".dwg" if missing, and joined to strPath with a backslash. For
			// example, "Tree" gives block "TREE" and file "tree.dwg".
			string blockName = strName.ToUpper();
			blockName = blockName.Replace(".DWG", "");   // Remove .dwg extension

			strName = strName.ToLower();
			if (strName.Contains(".dwg") == false)
				strName = strName + ".dwg";

			string filePath = strPath + "\\" + strName;

			WW.Cad.Model.DxfModel symModel;

			try
			{
				symModel = WW.Cad.IO.DwgReader.Read(filePath);
			}
			catch (Exception )
			{
				return false;
			}
			WW.Cad.Model.Tables.DxfBlock block = new WW.Cad.Model.Tables.DxfBlock(blockName);

			WW.Cad.Model.CloneContext cloneContext;
			cloneContext = new WW.Cad.Model.CloneContext(symModel, modelExport,
					WW.Cad.Model.ReferenceResolutionType.OnlyResolveReferencesToCloned);

			foreach (WW.Cad.Model.Entities.DxfEntity entity in symModel.Entities)
			{
				WW.Cad.Model.Entities.DxfEntity e = (WW.Cad.Model.Entities.DxfEntity)entity.Clone(cloneContext);
				// Every top-level entity of the symbol file is cloned into the new block.
				block.Entities.Add(e);
			}

			cloneContext.ResolveReferences();
			try
			{
				// A block that fails to add is skipped silently, and the method still returns
				// true.
				modelExport.Blocks.Add(block);
			}
			catch (Exception )
			{
			}

			return true;
		}

		public bool WriteStartBlock(string blockName)
		{
			// The block is added to the model only in WriteEndBlock, so WriteLineFunc and
			// WriteTextFunc calls in between fill it first.
			currentBlock = new WW.Cad.Model.Tables.DxfBlock(blockName);
			return true;
		}

		public bool WriteEndBlock()
		{
			// Closing the block sets currentBlock back to null, so later lines and text go to the
			// layout again.
			modelExport.Blocks.Add(currentBlock);
			currentBlock = null;
			return true;
		}

		public bool WriteSymbolFunc(string symName, string layerName,
			double x, double y, double z, double scale, double rotation)
		{
			try
			{
				string blockName = symName.ToUpper();
				// The same name handling as WriteBlocksFunc lets a symbol name given with or
				// without ".dwg" find the block that call loaded.
				blockName = blockName.Replace(".DWG", "");   // Remove .dwg extension

				if (Math.Abs(z) > 1.0E+10)
					z = 0;
				WW.Cad.Model.Tables.DxfBlock block = modelExport.Blocks[blockName];

				if (block != null)
				{
					WW.Math.Point3D pos = new WW.Math.Point3D(x, y, z);
					WW.Cad.Model.Entities.DxfInsert insert = new WW.Cad.Model.Entities.DxfInsert(block, pos);
					insert.Layer = getDxfLayer(layerName);
					insert.ScaleFactor = new WW.Math.Vector3D(scale, scale, scale);

					// 450 minus r turns a clockwise angle from north into a counterclockwise angle
					// from east, which is then kept between 0 and 360 degrees. For example, 0
					// becomes 90 degrees, or pi/2, while 90 becomes 360.
					rotation = 450 - rotation;
					while (rotation > 360)
						rotation = rotation - 360;
					while (rotation < 0)
						rotation = rotation + 360;
					insert.Rotation = rotation * Math.PI / 180;

					currentLayout.Entities.Add(insert);

					// Remembered so that the following WriteAttributeFunc calls attach to this
					// insert.
					lastDxfInsert = insert;
					return true;
				}
				// Returns false when the block lookup gives null or when anything in the body
				// throws.
				return false;
			}
			catch (Exception )
			{
				return false;
			}
		}

		//
		//Draw Symbol for VBNet
		//
		public  bool DrawSymbolFunc(string fileName, System.Drawing.Graphics graphics,
			System.Collections.Generic.List<int> x, System.Collections.Generic.List<int> y,
			System.Collections.Generic.List<double> scale,
			System.Collections.Generic.List<double> ang, int printType)
		{
			WW.Cad.Model.DxfModel symModel = null;

			// For print preview, page units and scale are set before any drawing is done.
			if (printType == 2)
			{
				graphics.PageUnit = GraphicsUnit.Millimeter;
				graphics.PageScale = 0.0423728813f;
			}
			try
			{
				if (string.Compare(Path.GetExtension(fileName), ".dwg", true) == 0)
					symModel = WW.Cad.IO.DwgReader.Read(fileName);
				else
					symModel = WW.Cad.IO.DxfReader.Read(fileName);
			}
			catch (Exception )
			{
				return false;
			}
			WW.Cad.Drawing.GDI.GDIGraphics3D dxfGraphics;
			dxfGraphics = new WW.Cad.Drawing.GDI.GDIGraphics3D(WW.Cad.Drawing.GraphicsConfig.WhiteBackgroundCorrectForBackColor);
			// Drawables are built from the model, and their bounding box under the identity
			// transform gives the model's size and centre, which the placements below rely on.
			dxfGraphics.CreateDrawables(symModel);

			WW.Math.Bounds3D bounds;
			WW.Math.Matrix4D modelTransform = WW.Math.Matrix4D.Identity;
			bounds = new WW.Math.Bounds3D();
			dxfGraphics.BoundingBox(bounds, modelTransform);

			// reset scale
			double scalex = bounds.Max.X - bounds.Min.X;
			double scaley = bounds.Max.Y - bounds.Min.Y;
			double cx = (bounds.Max.X + bounds.Min.X) / 2;
			double cy = (bounds.Max.Y + bounds.Min.Y) / 2;

			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
			// The x, y, scale and ang lists run in parallel, with one placement at each index.
			for (int i = 0; i < x.Count; i++)
			{
				// The scaled size is made square using the larger side and then halved into
				// half-extents. For example, bounds of 10 by 4 at scale 20 give 200 by 80, then
				// 200 by 200, then 100.
				int width = (int)(scalex * scale[i]);
				int height = (int)(scaley * scale[i]);
				if (width > height)
					height = width;
				else
					width = height;

				width = width / 2;
				height = height / 2;

				int xc = (int)(cx * scale[i]);
				int yc = (int)(cy * scale[i]);

				// Placements with a half-extent over 3000 are skipped. Below 1 only a one-pixel
				// tick is drawn, and below 3 the tick gets a small rectangle.
				if (width > 3000 || height > 3000)
					continue;

				if (width < 1 && height < 1)
				{
					Pen pen = new Pen(Color.Black, 1);
					Point pt1 = new Point(x[i], y[i]);
					Point pt2 = new Point(x[i], y[i] + 1);
					graphics.DrawLine(pen, pt1, pt2);
					pen.Dispose();
				}
				else if (width < 3 || height < 3)
				{
					Pen pen = new Pen(Color.Black, 1);
					Point pt1 = new Point(x[i], y[i]);
					Point pt2 = new Point(x[i], y[i] + 1);
					graphics.DrawLine(pen, pt1, pt2);
					graphics.DrawRectangle(pen, x[i] - width / 2, y[i] - height / 2,
						width, height);
					pen.Dispose();
				}
				else
				{
					if (bounds != null)
					{
						if (printType == 2)  // Print preview
						{
							// The model bounds map onto a square centred at (x+xc, y+yc). Print
							// types 1 and 2 use the same mapping, and the rotation ang[i] is
							// passed to RotateZ unconverted.
							WW.Math.Matrix4D to2DInsert = WW.Cad.Base.DxfUtil.GetScaleTransform(
								   bounds.Corner1, bounds.Corner2, bounds.Center,
								   new WW.Math.Point3D(x[i] + xc - width, y[i] + yc - height, 0),
						new WW.Math.Point3D(x[i] + xc + width, y[i] + yc + height, 0),
						new WW.Math.Point3D(x[i] + xc, y[i] + yc, 0));
							WW.Math.Matrix4D r = WW.Math.Transformation4D.RotateZ(ang[i]);
							dxfGraphics.To2DTransform = to2DInsert * r * modelTransform;
							Rectangle dxfRectangle = new Rectangle(x[i] - width, y[i] - height, width * 2, height * 2);
							dxfGraphics.Draw(graphics, dxfRectangle);
						}
						else if (printType == 1)  // Export printer
						{
							WW.Math.Matrix4D to2DInsert = WW.Cad.Base.DxfUtil.GetScaleTransform(
								   bounds.Corner1, bounds.Corner2, bounds.Center,
								   new WW.Math.Point3D(x[i] + xc - width, y[i] + yc - height, 0),
								   new WW.Math.Point3D(x[i] + xc + width, y[i] + yc + height, 0),
								   new WW.Math.Point3D(x[i] + xc, y[i] + yc, 0));
							WW.Math.Matrix4D r = WW.Math.Transformation4D.RotateZ(ang[i]);
							dxfGraphics.To2DTransform = to2DInsert * r * modelTransform;
							Rectangle dxfRectangle = new Rectangle(x[i] - width, y[i] - height, width * 2, height * 2);
							dxfGraphics.Draw(graphics, dxfRectangle);
						}
						else
						{
							// For any other print type the y corners are swapped and yc is
							// subtracted, so the model's Y axis runs opposite to the one used by
							// the print branches.
							WW.Math.Matrix4D to2DInsert = WW.Cad.Base.DxfUtil.GetScaleTransform(
								bounds.Corner1, bounds.Corner2, bounds.Center,
								new WW.Math.Point3D(x[i] + xc - width, y[i] - yc + height, 0),
								new WW.Math.Point3D(x[i] + xc + width, y[i] - yc - height, 0),
								new WW.Math.Point3D(x[i] + xc, y[i] - yc, 0));
							WW.Math.Matrix4D r = WW.Math.Transformation4D.RotateZ(ang[i]);
							dxfGraphics.To2DTransform = to2DInsert * r * modelTransform;
							Rectangle dxfRectangle = new Rectangle(x[i] - width, y[i] - height, width * 2, height * 2);
							dxfGraphics.Draw(graphics, dxfRectangle);
						}
					}
				}
			}
			return true;
		}
		//
		//Print or Plot Symbol with handle - Public
		//
		public bool DrawSymbolFunc(string fileName, IntPtr hdc, int xsize, int ysize, ref double xl, ref double yl, ref double xr, ref double yr)
		{
			WW.Cad.Model.DxfModel symModel = null;
			Graphics graphics;
			// The Graphics wraps the given device context and is disposed on both the failure path
			// and the success path.
			graphics = Graphics.FromHdc(hdc);
			try
			{
				if (string.Compare(Path.GetExtension(fileName), ".dwg", true) == 0)
					symModel = WW.Cad.IO.DwgReader.Read(fileName);
				else
					symModel = WW.Cad.IO.DxfReader.Read(fileName);
			}
			catch (Exception )
			{
				graphics.Dispose();
				return false;
			}

			WW.Cad.Drawing.GDI.GDIGraphics3D dxfGraphics;
			dxfGraphics = new WW.Cad.Drawing.GDI.GDIGraphics3D(WW.Cad.Drawing.GraphicsConfig.WhiteBackgroundCorrectForBackColor);
			dxfGraphics.CreateDrawables(symModel);

			WW.Math.Bounds3D bounds;
			WW.Math.Matrix4D modelTransform = WW.Math.Matrix4D.Identity;
			bounds = new WW.Math.Bounds3D();
			dxfGraphics.BoundingBox(bounds, modelTransform);

			// The model's bounds are reported back to the caller before anything is drawn.
			xl = bounds.Min.X;
			yl = bounds.Min.Y;
			xr = bounds.Max.X;
			yr = bounds.Max.Y;

			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			double clipWidth = graphics.VisibleClipBounds.Width;
			double clipHeight = graphics.VisibleClipBounds.Height;

			Rectangle dxfRectangle;
			if (bounds != null)
			{
				// The whole model is fitted into the visible clip area, with its low corner mapped
				// to the bottom left and its high corner to the top right, which flips Y.
				WW.Math.Matrix4D to2DViewport = WW.Cad.Base.DxfUtil.GetScaleTransform(
					bounds.Corner1, bounds.Corner2, bounds.Center,
					new WW.Math.Point3D(0, clipHeight, 0),
					new WW.Math.Point3D(clipWidth, 0, 0),
					new WW.Math.Point3D(clipWidth / 2, clipHeight / 2, 0));
				dxfGraphics.To2DTransform = to2DViewport * modelTransform;
			}
			dxfRectangle = new Rectangle(0, 0, (int)clipWidth, (int)clipHeight);
			dxfGraphics.Draw(graphics, dxfRectangle);
			graphics.Dispose();
			return true;
		}

		//
		//Draw Border for VBNet
		//
		public bool DrawBorderFunc(string fileName, ref int width, ref int height, IntPtr hdc, List<string> inList, List<string> outList, double plotRotation, bool printing)
		{
			WW.Cad.Model.DxfModel borderModel = null;
			Graphics graphics;
			graphics = Graphics.FromHdc(hdc);
			if (printing == true)
			{
				graphics.PageUnit = GraphicsUnit.Millimeter;
				// Page units are set before VisibleClipBounds is read, so the width and height
				// reported back are in those units when printing.
				graphics.PageScale = 0.0423728813f;
			}

			RectangleF rect = graphics.VisibleClipBounds;
			width = (int)rect.Width;
			height = (int)rect.Height;

			try
			{
				if (string.Compare(Path.GetExtension(fileName), ".dwg", true) == 0)
					borderModel = WW.Cad.IO.DwgReader.Read(fileName);
				else
					borderModel = WW.Cad.IO.DxfReader.Read(fileName);
			}
			catch (Exception ex)
			{
				MessageBox.Show("Error occurred: " + ex.Message);
				graphics.Dispose();
				return false;
			}

			// The same text substitution as WriteBorderFunc, but done in place on the model just
			// read, with no cloning.
			foreach (WW.Cad.Model.Entities.DxfEntity entity in borderModel.Entities)
			{
				try  // Test for DxfText
				{
					WW.Cad.Model.Entities.DxfText text = (WW.Cad.Model.Entities.DxfText)entity;
					string textStr = text.Text;
					textStr = textStr.ToUpper();
					for (int i = 0; i < inList.Count; i++)
					{
						if (textStr == inList[i])
						{
							textStr = outList[i];
							text.Text = textStr;
						}
					}
				}
				catch (Exception )
				{
				}
			}

			// The plot rotation is turned into a counterclockwise-from-east angle once, for every
			// north block alike.
			plotRotation = 450 - plotRotation;
			while (plotRotation > 360)
				plotRotation = plotRotation - 360;
			while (plotRotation < 0)
				plotRotation = plotRotation + 360;

			foreach (WW.Cad.Model.Entities.DxfEntity entity in borderModel.Entities)
			{
				try  // Test for DxfInsert
				{
					WW.Cad.Model.Entities.DxfInsert insert = (WW.Cad.Model.Entities.DxfInsert)entity;
					// Any insert whose block name contains "NORTH" in any case is rotated.
					if (insert.Block.Name.ToUpper().Contains("NORTH"))
					{
						// The converted angle is subtracted in radians. For example, a plot
						// rotation of 0 becomes 90 degrees, so pi/2 is taken off the insert's
						// rotation.
						insert.Rotation -= plotRotation * Math.PI / 180;
					}
				}
				catch ( Exception )
				{
				}
			}

			WW.Cad.Drawing.GDI.GDIGraphics3D dxfGraphics;
			dxfGraphics = new WW.Cad.Drawing.GDI.GDIGraphics3D(WW.Cad.Drawing.GraphicsConfig.WhiteBackgroundCorrectForBackColor);
			dxfGraphics.CreateDrawables(borderModel);
			WW.Math.Bounds3D bounds;
			WW.Math.Matrix4D modelTransform = WW.Math.Matrix4D.Identity;
			bounds = new WW.Math.Bounds3D();
			dxfGraphics.BoundingBox(bounds, modelTransform);


			graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;

			if (bounds != null)
			{
				// Test aspect ration
				double aspect = (bounds.Corner2.Y - bounds.Corner1.Y) / (bounds.Corner2.X - bounds.Corner1.X);
				double pageAspect = (double)height / (double)width;
				double drawX = 0;
				double drawY = 0;


				double drawWidth, drawHeight;
				// When the page is relatively wider than the border, the height is kept and the
				// width shrinks. For example, with a 2:1 border aspect on a page 1000 wide and 800
				// high, drawHeight=800 and drawWidth=400.
				if (pageAspect < aspect)
				{
					drawHeight = height;
					drawWidth = height / aspect;
				}
				else
				{
					drawWidth = width;
					drawHeight = width * aspect;
				}
				// width and height now report the fitted drawing size, truncated to integers,
				// instead of the full clip area.
				width = (int)drawWidth;
				height = (int)drawHeight;

				if (printing == true)
				{
					// The border is mapped onto the rectangle from (0,0) to the fitted size. The
					// printing and non-printing branches draw the same way, and either one returns
					// false after disposing the Graphics if drawing throws.
					WW.Math.Matrix4D to2DViewport = WW.Cad.Base.DxfUtil.GetScaleTransform(
						bounds.Corner1, bounds.Corner2,
						new WW.Math.Point3D(drawX, drawY, 0),
						new WW.Math.Point3D(drawWidth, drawHeight, 0));
					dxfGraphics.To2DTransform = to2DViewport * modelTransform;
					Rectangle dxfRectangle = new Rectangle((int)drawX, (int)drawY, (int)drawWidth, (int)drawHeight);
					try
					{
						dxfGraphics.Draw(graphics, dxfRectangle);
					}
					catch (Exception )
					{
						graphics.Dispose();
						return false;
					}
				}
				else
				{
					WW.Math.Matrix4D to2DViewport = WW.Cad.Base.DxfUtil.GetScaleTransform(
						bounds.Corner1, bounds.Corner2,
						new WW.Math.Point3D(drawX, drawY, 0),
						new WW.Math.Point3D(drawWidth, drawHeight, 0));
					dxfGraphics.To2DTransform = to2DViewport * modelTransform;
					Rectangle dxfRectangle = new Rectangle((int)drawX, (int)drawY, (int)drawWidth, (int)drawHeight);
					try
					{
						dxfGraphics.Draw(graphics, dxfRectangle);
					}
					catch (Exception )
					{
						graphics.Dispose();
						return false;
					}
				}
			}
			graphics.Dispose();
			return true;
		}
	}
}
