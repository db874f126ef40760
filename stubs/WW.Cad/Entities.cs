// Replaces the commercial CAD library's entities (WW.Cad.Model.Entities), which no registry serves.
// Angles are radians; a text has no font metrics here, so its box is Text.Length x Height wide, Height high.
using System.Collections.Generic;
using WW.Cad.Model.Tables;
using WW.Math;

namespace WW.Cad.Model.Entities
{
	/// <summary>An entity's own colour; the default is none (by layer).</summary>
	public struct EntityColor
	{
		public byte R, G, B;
		/// <summary>
		/// Only a true colour or none (by layer) is held here, unlike the library's EntityColor,
		/// which also carries colour indices and by block.
		/// </summary>
		internal bool IsSet;

		public static EntityColor CreateFromRgb(byte r, byte g, byte b)
		{
			EntityColor c;
			c.R = r;
			c.G = g;
			c.B = b;
			c.IsSet = true;
			return c;
		}
	}

	public enum TextHorizontalAlignment { Left = 0, Center = 1, Right = 2 }

	public enum TextVerticalAlignment { Baseline = 0, Bottom = 1, Middle = 2, Top = 3 }

	/// <summary>
	/// Has a Visit for just the twelve entity kinds here, while the library's visitor interface has
	/// one for each of its many kinds, such as ellipses and hatches.
	/// </summary>
	public interface IEntityVisitor
	{
		void Visit(DxfPoint point);
		void Visit(DxfLine line);
		void Visit(DxfCircle circle);
		void Visit(DxfArc arc);
		void Visit(DxfText text);
		void Visit(DxfMText text);
		void Visit(DxfLwPolyline polyline);
		void Visit(DxfPolyline2D polyline);
		void Visit(DxfPolyline3D polyline);
		void Visit(Dxf3DFace face);
		void Visit(DxfInsert insert);
		void Visit(DxfSpline spline);
	}

	public abstract class DxfEntity : DxfObject
	{
		public DxfLayer Layer;
		public EntityColor Color;
		/// <summary>The entity's own line type; null is by layer.</summary>
		public DxfLineType LineType;

		public abstract void Accept(IEntityVisitor visitor);

		internal override void Resolve(DxfModel target)
		{
			Layer = target.Layers.Resolve(Layer);
			LineType = target.LineTypes.Resolve(LineType);
		}
	}

	public class DxfPoint : DxfEntity
	{
		public Point3D Position;
		public DxfPoint(double x, double y, double z) { Position = new Point3D(x, y, z); }
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfLine : DxfEntity
	{
		public Point3D Start, End;
		public DxfLine(Point3D start, Point3D end) { Start = start; End = end; }
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfCircle : DxfEntity
	{
		public Point3D Center;
		public double Radius;
		public DxfCircle(Point2D center, double radius) { Center = new Point3D(center.X, center.Y, 0); Radius = radius; }
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfArc : DxfEntity
	{
		public Point3D Center;
		public double Radius, StartAngle, EndAngle;

		public DxfArc(Point3D center, double radius, double startAngle, double endAngle)
		{
			Center = center;
			Radius = radius;
			StartAngle = startAngle;
			EndAngle = endAngle;
		}

		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfText : DxfEntity
	{
		public string Text;
		public double Height, Rotation;
		/// <summary>The first (group 10) and second (group 11) alignment points.</summary>
		public Point3D AlignmentPoint1, AlignmentPoint2;
		/// <summary>The text style; null is the model's STANDARD.</summary>
		public DxfTextStyle Style;
		public TextHorizontalAlignment HorizontalAlignment;
		public TextVerticalAlignment VerticalAlignment;

		public DxfText(string text, Point3D position, double height)
		{
			Text = text;
			AlignmentPoint1 = position;
			Height = height;
		}

		public double BoxWidth { get { return Text.Length * Height; } }
		public double BoxHeight { get { return Height; } }

		/// <summary>The box in the text's own coordinates, whose origin is the alignment point.</summary>
		public Bounds2D TextBounds
		{
			get
			{
				double dx = BoxWidth * (int)HorizontalAlignment / 2;
				double dy = VerticalAlignment == TextVerticalAlignment.Middle ? Height / 2 : VerticalAlignment == TextVerticalAlignment.Top ? Height : 0;
				Bounds2D b = new Bounds2D();
				b.Min = new Point2D(-dx, -dy);
				b.Max = new Point2D(BoxWidth - dx, Height - dy);
				return b;
			}
		}

		/// <summary>From the text's own coordinates to the world.</summary>
		public Matrix4D Transform
		{
			get
			{
				bool first = HorizontalAlignment == TextHorizontalAlignment.Left && VerticalAlignment == TextVerticalAlignment.Baseline;
				Point3D p = first ? AlignmentPoint1 : AlignmentPoint2;
				return Transformation4D.Translation(p.X, p.Y, p.Z) * Transformation4D.RotateZ(Rotation);
			}
		}

		internal override void Resolve(DxfModel target)
		{
			base.Resolve(target);
			Style = target.TextStyles.Resolve(Style);
		}

		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfMText : DxfEntity
	{
		public string Text = "";
		public double Height;
		public Point3D InsertionPoint;
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfLwPolyline : DxfEntity
	{
		public struct Vertex
		{
			public double X, Y, Bulge;
		}

		public List<Vertex> Vertices = new List<Vertex>();
		public bool Closed;
		public double Elevation;

		internal override void CopyParts(CloneContext context) { Vertices = new List<Vertex>(Vertices); }
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public struct DxfVertex2D
	{
		public double X, Y, Bulge;
		public DxfVertex2D(Point2D position) { X = position.X; Y = position.Y; Bulge = 0; }
	}

	public struct DxfVertex3D
	{
		public double X, Y, Z;
		public DxfVertex3D(Point3D position) { X = position.X; Y = position.Y; Z = position.Z; }
	}

	public class DxfPolyline2D : DxfEntity
	{
		public List<DxfVertex2D> Vertices = new List<DxfVertex2D>();
		public bool Closed;

		internal override void CopyParts(CloneContext context) { Vertices = new List<DxfVertex2D>(Vertices); }
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfPolyline3D : DxfEntity
	{
		public List<DxfVertex3D> Vertices = new List<DxfVertex3D>();
		public bool Closed;

		internal override void CopyParts(CloneContext context) { Vertices = new List<DxfVertex3D>(Vertices); }
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class Dxf3DFace : DxfEntity
	{
		public List<Point3D> Points;

		public Dxf3DFace(Point3D p0, Point3D p1, Point3D p2, Point3D p3) { Points = new List<Point3D> { p0, p1, p2, p3 }; }

		internal override void CopyParts(CloneContext context) { Points = new List<Point3D>(Points); }
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	/// <summary>
	/// Holds only fit points, while the library's spline also carries degree, control points and
	/// knots.
	/// </summary>
	public class DxfSpline : DxfEntity
	{
		/// <summary>The points that the curve passes through.</summary>
		public List<Point3D> FitPoints = new List<Point3D>();

		internal override void CopyParts(CloneContext context) { FitPoints = new List<Point3D>(FitPoints); }
		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfInsert : DxfEntity
	{
		public DxfBlock Block;
		public Point3D InsertionPoint;
		public Vector3D ScaleFactor = new Vector3D(1, 1, 1);
		public double Rotation;
		public List<DxfAttribute> Attributes = new List<DxfAttribute>();

		public DxfInsert(DxfBlock block, Point3D insertionPoint)
		{
			Block = block;
			InsertionPoint = insertionPoint;
		}

		/// <summary>From the block's coordinates to the world.</summary>
		internal Matrix4D Transform
		{
			get
			{
				return Transformation4D.Translation(InsertionPoint.X, InsertionPoint.Y, InsertionPoint.Z) *
					Transformation4D.RotateZ(Rotation) * Transformation4D.Scaling(ScaleFactor.X, ScaleFactor.Y, ScaleFactor.Z);
			}
		}

		internal override void CopyParts(CloneContext context)
		{
			Attributes = Attributes.ConvertAll(a => (DxfAttribute)a.Clone(context));
		}

		internal override void Resolve(DxfModel target)
		{
			base.Resolve(target);
			Block = target.Blocks.Resolve(Block);
		}

		public override void Accept(IEntityVisitor visitor) { visitor.Visit(this); }
	}

	public class DxfAttributeDefinition
	{
		public string TagString;
	}

	/// <summary>An insert's attribute: a text with a tag.</summary>
	public class DxfAttribute : DxfText
	{
		internal string TagString;

		public DxfAttribute(DxfAttributeDefinition definition) : base("", new Point3D(), 0) { TagString = definition.TagString; }
	}
}
