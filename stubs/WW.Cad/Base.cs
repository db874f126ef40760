// Replaces the commercial CAD library's errors and scale transforms (WW.Cad.Base), which no registry serves.
using System;
using WW.Math;

namespace WW.Cad.Base
{
	public class DxfMessage
	{
		private readonly string text;
		public DxfMessage(string text) { this.text = text; }
		public override string ToString() { return text; }
	}

	public class DxfException : Exception
	{
		public readonly DxfMessage[] Messages;

		public DxfException(string message, params DxfMessage[] messages) : base(message)
		{
			Messages = messages;
		}
	}

	public static class DxfUtil
	{
		/// <summary>Maps each source corner onto its target corner, each axis scaled on its own, and the
		/// source centre onto the target centre.</summary>
		public static Matrix4D GetScaleTransform(Point3D from1, Point3D from2, Point3D fromCenter, Point3D to1, Point3D to2, Point3D toCenter)
		{
			Matrix4D m = Transformation4D.Scaling(Ratio(to2.X - to1.X, from2.X - from1.X), Ratio(to2.Y - to1.Y, from2.Y - from1.Y), 1);
			return Transformation4D.Translation(toCenter.X, toCenter.Y, toCenter.Z) * m *
				Transformation4D.Translation(-fromCenter.X, -fromCenter.Y, -fromCenter.Z);
		}

		/// <summary>Fits the source box onto the device rectangle between to1 and to2, upright on a
		/// device whose y grows downward.</summary>
		public static Matrix4D GetScaleTransform(Point3D from1, Point3D from2, Point3D to1, Point3D to2)
		{
			double bottom = System.Math.Max(to1.Y, to2.Y);
			double top = System.Math.Min(to1.Y, to2.Y);
			return GetScaleTransform(from1, from2, Middle(from1, from2),
				new Point3D(to1.X, bottom, 0), new Point3D(to2.X, top, 0), Middle(to1, to2));
		}

		private static double Ratio(double to, double from) { return from == 0 ? 0 : to / from; }

		private static Point3D Middle(Point3D a, Point3D b) { return new Point3D((a.X + b.X) / 2, (a.Y + b.Y) / 2, (a.Z + b.Z) / 2); }
	}
}
