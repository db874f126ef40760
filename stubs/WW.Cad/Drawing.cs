// Stand-in for the commercial CAD library's renderer (WW.Cad.Drawing), which no registry serves and
// which is not rebuilt: it draws outlines with System.Drawing (lines, polylines as straight segments,
// circles, arcs, 3D face edges, points as a dot, texts, inserts through their block) and gives their bounds.
using System.Collections.Generic;
using System.Drawing;
using WW.Cad.Model;
using WW.Cad.Model.Entities;
using WW.Math;

namespace WW.Cad.Drawing
{
	public class GraphicsConfig
	{
		/// <summary>Colours as stored, white drawn black.</summary>
		public static readonly GraphicsConfig WhiteBackgroundCorrectForBackColor = new GraphicsConfig();
	}
}

namespace WW.Cad.Drawing.GDI
{
	public class GDIGraphics3D : IEntityVisitor
	{
		public Matrix4D To2DTransform = Matrix4D.Identity;

		private DxfModel model;
		private Matrix4D transform;
		private DxfEntity entity;
		// While drawing, graphics is set; while measuring, bounds is.
		private Graphics graphics;
		private Bounds3D bounds;

		/// <summary>
		/// The config is ignored, so every config draws as Color() does, with white turned black;
		/// in the library, the GraphicsConfig passed in sets how colours are drawn against the
		/// background.
		/// </summary>
		public GDIGraphics3D(GraphicsConfig config) { }

		public void CreateDrawables(DxfModel model) { this.model = model; }

		public void BoundingBox(Bounds3D bounds, Matrix4D transform)
		{
			this.bounds = bounds;
			graphics = null;
			Walk(model.Entities, transform);
		}

		public void Draw(Graphics graphics, Rectangle rectangle)
		{
			this.graphics = graphics;
			bounds = null;
			Walk(model.Entities, To2DTransform);
		}

		private void Walk(List<DxfEntity> entities, Matrix4D m)
		{
			Matrix4D outer = transform;
			DxfEntity owner = entity;
			transform = m;
			foreach (DxfEntity e in entities)
			{
				entity = e;
				e.Accept(this);
			}
			transform = outer;
			entity = owner;
		}

		private System.Drawing.Color Color()
		{
			int r = 0, g = 0, b = 0;
			if (entity.Color.IsSet)
			{
				r = entity.Color.R;
				g = entity.Color.G;
				b = entity.Color.B;
			}
			else if (entity.Layer != null)
			{
				r = entity.Layer.Color.R;
				g = entity.Layer.Color.G;
				b = entity.Layer.Color.B;
			}
			if (r == 255 && g == 255 && b == 255)
				r = g = b = 0;
			return System.Drawing.Color.FromArgb(r, g, b);
		}

		private void Lines(List<Point3D> points, bool closed)
		{
			if (closed && points.Count > 0)
				points.Add(points[0]);
			PointF[] device = new PointF[points.Count];
			for (int i = 0; i < points.Count; i++)
			{
				Point3D p = transform.Transform(points[i]);
				if (bounds != null)
					bounds.Update(p);
				device[i] = new PointF((float)p.X, (float)p.Y);
			}
			if (graphics != null && device.Length > 1)
				using (Pen pen = new Pen(Color(), 0))
					graphics.DrawLines(pen, device);
		}

		private void Arc(Point3D center, double radius, double start, double end)
		{
			double sweep = end - start;
			while (sweep <= 0)
				sweep += 2 * System.Math.PI;
			List<Point3D> points = new List<Point3D>();
			for (int i = 0; i <= 64; i++)
			{
				double a = start + sweep * i / 64;
				points.Add(new Point3D(center.X + radius * System.Math.Cos(a), center.Y + radius * System.Math.Sin(a), center.Z));
			}
			Lines(points, false);
		}

		/// <summary>A text whose box's top left corner is at (0, 0) of local, with its x along the text and its y up.</summary>
		private void Text(string text, double height, Matrix4D local)
		{
			Matrix4D m = transform * local;
			Point3D origin = m.Transform(new Point3D());
			Point3D along = m.Transform(new Point3D(text.Length * height, 0, 0));
			Point3D down = m.Transform(new Point3D(0, -height, 0));
			if (bounds != null)
			{
				bounds.Update(origin);
				bounds.Update(along);
				bounds.Update(down);
				bounds.Update(m.Transform(new Point3D(text.Length * height, -height, 0)));
				return;
			}
			float size = (float)System.Math.Sqrt((down.X - origin.X) * (down.X - origin.X) + (down.Y - origin.Y) * (down.Y - origin.Y));
			if (!(size > 0))
				return;
			System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
			graphics.TranslateTransform((float)origin.X, (float)origin.Y);
			graphics.RotateTransform((float)(System.Math.Atan2(along.Y - origin.Y, along.X - origin.X) * 180 / System.Math.PI));
			using (Font font = new Font(FontFamily.GenericSansSerif, size, GraphicsUnit.World))
			using (Brush brush = new SolidBrush(Color()))
				graphics.DrawString(text, font, brush, 0, 0);
			graphics.Restore(state);
		}

		public void Visit(DxfPoint point)
		{
			Point3D p = transform.Transform(point.Position);
			if (bounds != null)
				bounds.Update(p);
			else
				using (Brush brush = new SolidBrush(Color()))
					graphics.FillRectangle(brush, (float)p.X, (float)p.Y, 1, 1);
		}

		public void Visit(DxfLine line) { Lines(new List<Point3D> { line.Start, line.End }, false); }

		public void Visit(DxfCircle circle) { Arc(circle.Center, circle.Radius, 0, 2 * System.Math.PI); }

		public void Visit(DxfArc arc) { Arc(arc.Center, arc.Radius, arc.StartAngle, arc.EndAngle); }

		public void Visit(DxfText text)
		{
			Bounds2D box = text.TextBounds;
			Text(text.Text, text.Height, text.Transform * Transformation4D.Translation(box.Min.X, box.Max.Y, 0));
		}

		public void Visit(DxfMText text)
		{
			Text(text.Text, text.Height, Transformation4D.Translation(text.InsertionPoint.X, text.InsertionPoint.Y, text.InsertionPoint.Z));
		}

		public void Visit(DxfLwPolyline polyline)
		{
			Lines(polyline.Vertices.ConvertAll(v => new Point3D(v.X, v.Y, polyline.Elevation)), polyline.Closed);
		}

		public void Visit(DxfPolyline2D polyline)
		{
			Lines(polyline.Vertices.ConvertAll(v => new Point3D(v.X, v.Y, 0)), polyline.Closed);
		}

		public void Visit(DxfPolyline3D polyline)
		{
			Lines(polyline.Vertices.ConvertAll(v => new Point3D(v.X, v.Y, v.Z)), polyline.Closed);
		}

		public void Visit(Dxf3DFace face) { Lines(new List<Point3D>(face.Points), true); }

		public void Visit(DxfInsert insert)
		{
			Walk(insert.Block.Entities, transform * insert.Transform);
			Walk(insert.Attributes.ConvertAll(a => (DxfEntity)a), transform);
		}

		/// <summary>Splines are not drawn by this stand-in.</summary>
		public void Visit(DxfSpline spline) { }
	}
}
