/*
 * Collects a drawing's entities by kind by implementing the library's visitor interface: each
 * entity's Accept calls the Visit overload for its type, which appends it to a list. The lists are
 * static, so every walker instance fills the same lists. Nothing in this class clears them, so
 * entities from every walk stay in them. Splines keep no data, only a name.
 */
using System.Collections.Generic;

namespace cadlibwrapper
{
	/// <summary>
	/// Sorts each entity that ReadDrawing hands it into the static list of its kind, which the
	/// CadLib accessors read. An entity kind with no list is named in notImplementedArray.
	/// </summary>
	public class EntityWalker : WW.Cad.Model.Entities.IEntityVisitor
	{
		/// <summary>
		/// Each list is typed to its entity class, so readers get the fields with no cast, and
		/// entries keep the order of the visits.
		/// </summary>
		public static List<WW.Cad.Model.Entities.DxfPoint> pointArray = new List<WW.Cad.Model.Entities.DxfPoint>();
		public static List<WW.Cad.Model.Entities.DxfLine> lineArray = new List<WW.Cad.Model.Entities.DxfLine>();
		public static List<WW.Cad.Model.Entities.DxfLwPolyline> lwpolylineArray = new List<WW.Cad.Model.Entities.DxfLwPolyline>();
		public static List<WW.Cad.Model.Entities.DxfPolyline2D> polyline2dArray = new List<WW.Cad.Model.Entities.DxfPolyline2D>();
		public static List<WW.Cad.Model.Entities.DxfPolyline3D> polyline3dArray = new List<WW.Cad.Model.Entities.DxfPolyline3D>();
		public static List<WW.Cad.Model.Entities.DxfCircle> circleArray = new List<WW.Cad.Model.Entities.DxfCircle>();
		public static List<WW.Cad.Model.Entities.DxfArc> arcArray = new List<WW.Cad.Model.Entities.DxfArc>();
		public static List<WW.Cad.Model.Entities.DxfText> textArray = new List<WW.Cad.Model.Entities.DxfText>();
		public static List<WW.Cad.Model.Entities.DxfMText> mTextArray = new List<WW.Cad.Model.Entities.DxfMText>();
		public static List<WW.Cad.Model.Entities.Dxf3DFace> faceArray = new List<WW.Cad.Model.Entities.Dxf3DFace>();
		public static List<WW.Cad.Model.Entities.DxfInsert> insertArray = new List<WW.Cad.Model.Entities.DxfInsert>();
		/// <summary>
		/// An untyped list of names with one entry per entity met, so three splines give three
		/// "SPLINE" entries.
		/// </summary>
		public static System.Collections.ArrayList notImplementedArray = new System.Collections.ArrayList();

		public void Visit(WW.Cad.Model.Entities.DxfPoint point) { pointArray.Add(point); }
		public void Visit(WW.Cad.Model.Entities.DxfLine line) { lineArray.Add(line); }
		public void Visit(WW.Cad.Model.Entities.DxfLwPolyline polyline) { lwpolylineArray.Add(polyline); }
		public void Visit(WW.Cad.Model.Entities.DxfPolyline2D polyline) { polyline2dArray.Add(polyline); }
		public void Visit(WW.Cad.Model.Entities.DxfPolyline3D polyline) { polyline3dArray.Add(polyline); }
		public void Visit(WW.Cad.Model.Entities.DxfCircle circle) { circleArray.Add(circle); }
		public void Visit(WW.Cad.Model.Entities.DxfArc arc) { arcArray.Add(arc); }
		public void Visit(WW.Cad.Model.Entities.DxfText text) { textArray.Add(text); }
		public void Visit(WW.Cad.Model.Entities.DxfMText text) { mTextArray.Add(text); }
		public void Visit(WW.Cad.Model.Entities.Dxf3DFace face) { faceArray.Add(face); }
		/// <summary>
		/// Only the insert itself is kept; the entities of its block are not visited here, so they
		/// appear in no list.
		/// </summary>
		public void Visit(WW.Cad.Model.Entities.DxfInsert insert) { insertArray.Add(insert); }
		public void Visit(WW.Cad.Model.Entities.DxfSpline spline) { notImplementedArray.Add("SPLINE"); }
	}
}
