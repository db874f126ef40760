// Replaces the commercial CAD library's geometry (WW.Math), which no registry serves:
// points, vectors, 4x4 matrices (column vectors: A * B applies B first), bounds and arcs.

namespace WW.Math
{
	public struct Point2D
	{
		public double X, Y;
		public Point2D(double x, double y) { X = x; Y = y; }
		public static Vector2D operator -(Point2D a, Point2D b) { return new Vector2D(a.X - b.X, a.Y - b.Y); }
	}

	public struct Point3D
	{
		public double X, Y, Z;
		public Point3D(double x, double y, double z) { X = x; Y = y; Z = z; }
	}

	public struct Vector2D
	{
		public double X, Y;
		public Vector2D(double x, double y) { X = x; Y = y; }
	}

	public struct Vector3D
	{
		public double X, Y, Z;
		public Vector3D(double x, double y, double z) { X = x; Y = y; Z = z; }
	}

	public class Matrix4D
	{
		internal readonly double[,] M = new double[4, 4];

		public static Matrix4D Identity
		{
			get { return Transformation4D.Scaling(1, 1, 1); }
		}

		public static Matrix4D operator *(Matrix4D a, Matrix4D b)
		{
			Matrix4D r = new Matrix4D();
			for (int i = 0; i < 4; i++)
				for (int j = 0; j < 4; j++)
					for (int k = 0; k < 4; k++)
						r.M[i, j] += a.M[i, k] * b.M[k, j];
			return r;
		}

		internal Point3D Transform(Point3D p)
		{
			return new Point3D(M[0, 0] * p.X + M[0, 1] * p.Y + M[0, 2] * p.Z + M[0, 3],
				M[1, 0] * p.X + M[1, 1] * p.Y + M[1, 2] * p.Z + M[1, 3],
				M[2, 0] * p.X + M[2, 1] * p.Y + M[2, 2] * p.Z + M[2, 3]);
		}

		public Point2D TransformTo2D(Point2D p)
		{
			Point3D q = Transform(new Point3D(p.X, p.Y, 0));
			return new Point2D(q.X, q.Y);
		}
	}

	public static class Transformation4D
	{
		public static Matrix4D RotateZ(double angle)
		{
			Matrix4D r = Scaling(1, 1, 1);
			r.M[0, 0] = r.M[1, 1] = System.Math.Cos(angle);
			r.M[1, 0] = System.Math.Sin(angle);
			r.M[0, 1] = -r.M[1, 0];
			return r;
		}

		internal static Matrix4D Scaling(double x, double y, double z)
		{
			Matrix4D r = new Matrix4D();
			r.M[0, 0] = x;
			r.M[1, 1] = y;
			r.M[2, 2] = z;
			r.M[3, 3] = 1;
			return r;
		}

		internal static Matrix4D Translation(double x, double y, double z)
		{
			Matrix4D r = Scaling(1, 1, 1);
			r.M[0, 3] = x;
			r.M[1, 3] = y;
			r.M[2, 3] = z;
			return r;
		}
	}

	public class Bounds3D
	{
		public Point3D Min = new Point3D(double.PositiveInfinity, double.PositiveInfinity, double.PositiveInfinity);
		public Point3D Max = new Point3D(double.NegativeInfinity, double.NegativeInfinity, double.NegativeInfinity);

		public Point3D Corner1 { get { return Min; } }
		public Point3D Corner2 { get { return Max; } }
		public Point3D Center { get { return new Point3D((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2, (Min.Z + Max.Z) / 2); } }

		internal bool Initialized { get { return Min.X <= Max.X; } }

		internal void Update(Point3D p)
		{
			Min = new Point3D(System.Math.Min(Min.X, p.X), System.Math.Min(Min.Y, p.Y), System.Math.Min(Min.Z, p.Z));
			Max = new Point3D(System.Math.Max(Max.X, p.X), System.Math.Max(Max.Y, p.Y), System.Math.Max(Max.Z, p.Z));
		}
	}

	public class Bounds2D
	{
		public Point2D Min, Max;
		public Point2D Center { get { return new Point2D((Min.X + Max.X) / 2, (Min.Y + Max.Y) / 2); } }
	}
}

namespace WW.Math.Geometry
{
	public class Arc2D
	{
		private readonly double cx, cy, radius, start, end;

		public Arc2D(double cx, double cy, double radius, double startAngle, double endAngle)
		{
			this.cx = cx;
			this.cy = cy;
			this.radius = radius;
			start = startAngle;
			end = endAngle;
		}

		public Point2D GetStartPoint() { return new Point2D(cx + radius * System.Math.Cos(start), cy + radius * System.Math.Sin(start)); }
		public Point2D GetEndPoint() { return new Point2D(cx + radius * System.Math.Cos(end), cy + radius * System.Math.Sin(end)); }
	}
}
