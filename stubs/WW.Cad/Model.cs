// Replaces the commercial CAD library's drawing model (WW.Cad.Model), which no registry serves:
// the model, its named tables and layouts, colours and cloning between models.
using System;
using System.Collections;
using System.Collections.Generic;
using WW.Cad.Model.Entities;
using WW.Cad.Model.Objects;
using WW.Cad.Model.Tables;

namespace WW.Cad.Model
{
	public enum DxfVersion { Dxf15 }

	public enum DrawingUnits { Unitless = 0, Feet = 2, Meters = 6 }

	public enum ReferenceResolutionType { OnlyResolveReferencesToCloned }

	public class DxfHeader
	{
		public DrawingUnits InsUnits;
		internal WW.Math.Bounds3D Extents = new WW.Math.Bounds3D();
	}

	public struct Color
	{
		public byte R, G, B;

		public static Color CreateFromRgb(byte r, byte g, byte b)
		{
			Color c;
			c.R = r;
			c.G = g;
			c.B = b;
			return c;
		}
	}

	/// <summary>Base of every table record, layout and entity: what can be cloned into another model.</summary>
	public abstract class DxfObject
	{
		public DxfObject Clone(CloneContext context)
		{
			DxfObject o = (DxfObject)MemberwiseClone();
			o.CopyParts(context);
			context.Clones.Add(o);
			return o;
		}

		/// <summary>Gives a clone its own copies of the lists it holds.</summary>
		internal virtual void CopyParts(CloneContext context) { }

		/// <summary>Points the references of a clone at the target model's records of the same name.</summary>
		internal virtual void Resolve(DxfModel target) { }
	}

	public abstract class DxfNamedObject : DxfObject
	{
		public string Name;
	}

	/// <summary>Records by name: the name is looked up without regard to case and is unique.</summary>
	public class DxfNamedCollection<T> : IEnumerable<T> where T : DxfNamedObject
	{
		private readonly List<T> items = new List<T>();

		public int Count { get { return items.Count; } }
		public T this[int index] { get { return items[index]; } }

		public T this[string name]
		{
			get
			{
				T item = Find(name);
				if (item == null)
					throw new KeyNotFoundException("No record named " + name);
				return item;
			}
		}

		public bool Contains(string name) { return Find(name) != null; }

		public void Add(T item)
		{
			if (Contains(item.Name))
				throw new ArgumentException("A record named " + item.Name + " is there already");
			items.Add(item);
		}

		internal T Find(string name) { return items.Find(x => string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase)); }

		/// <summary>The record of that name, or the given one when there is none or no name.</summary>
		internal T Resolve(T record) { return record == null ? null : Find(record.Name) ?? record; }

		public IEnumerator<T> GetEnumerator() { return items.GetEnumerator(); }
		IEnumerator IEnumerable.GetEnumerator() { return items.GetEnumerator(); }
	}

	public class DxfModel
	{
		public readonly DxfHeader Header = new DxfHeader();
		public readonly DxfNamedCollection<DxfLayer> Layers = new DxfNamedCollection<DxfLayer>();
		public readonly DxfNamedCollection<DxfLineType> LineTypes = new DxfNamedCollection<DxfLineType>();
		public readonly DxfNamedCollection<DxfTextStyle> TextStyles = new DxfNamedCollection<DxfTextStyle>();
		public readonly DxfNamedCollection<DxfBlock> Blocks = new DxfNamedCollection<DxfBlock>();
		/// <summary>The paper layouts; the model layout is not among them.</summary>
		public readonly DxfNamedCollection<DxfLayout> Layouts = new DxfNamedCollection<DxfLayout>();
		public readonly DxfLayout ModelLayout = new DxfLayout("Model");
		public DxfLayout ActiveLayout;
		public readonly List<object> MLeaderStyles = new List<object>();
		public readonly DxfDictionary DictionaryRoot = new DxfDictionary();

		public DxfModel(DxfVersion version)
		{
			Layers.Add(new DxfLayer("0"));
			LineTypes.Add(new DxfLineType("CONTINUOUS"));
			TextStyles.Add(new DxfTextStyle("STANDARD"));
			ActiveLayout = new DxfLayout("Layout1");
			Layouts.Add(ActiveLayout);
		}

		public List<DxfEntity> Entities { get { return ModelLayout.Entities; } }

		/// <summary>Sets the drawing extents, which the writer stores, to those of the model space.</summary>
		public void ZoomExtents()
		{
			Header.Extents = new WW.Math.Bounds3D();
			WW.Cad.Drawing.GDI.GDIGraphics3D painter = new WW.Cad.Drawing.GDI.GDIGraphics3D(WW.Cad.Drawing.GraphicsConfig.WhiteBackgroundCorrectForBackColor);
			painter.CreateDrawables(this);
			painter.BoundingBox(Header.Extents, WW.Math.Matrix4D.Identity);
		}
	}

	public class CloneContext
	{
		internal readonly List<DxfObject> Clones = new List<DxfObject>();
		private readonly DxfModel target;

		public CloneContext(DxfModel source, DxfModel target, ReferenceResolutionType type)
		{
			this.target = target;
		}

		public void ResolveReferences()
		{
			foreach (DxfObject o in Clones)
				o.Resolve(target);
		}
	}
}

namespace WW.Cad.Model.Tables
{
	public class DxfLayer : DxfNamedObject
	{
		public bool Enabled = true;
		public Color Color = Color.CreateFromRgb(255, 255, 255);
		public DxfLineType LineType = new DxfLineType("CONTINUOUS");

		public DxfLayer(string name) { Name = name; }

		internal override void Resolve(DxfModel target) { LineType = target.LineTypes.Resolve(LineType); }
	}

	public class DxfLineType : DxfNamedObject
	{
		/// <summary>Dash lengths: positive drawn, negative a gap.</summary>
		internal double[] Pattern;

		public DxfLineType(string name, params double[] pattern)
		{
			Name = name;
			Pattern = pattern;
		}
	}

	public class DxfTextStyle : DxfNamedObject
	{
		public DxfTextStyle(string name) { Name = name; }
	}

	public class DxfBlock : DxfNamedObject
	{
		public readonly List<DxfEntity> Entities = new List<DxfEntity>();

		public DxfBlock(string name) { Name = name; }
	}
}

namespace WW.Cad.Model.Objects
{
	public enum PlotPaperUnits { Inches = 0, Milimeters = 1 }

	public class DxfLayout : DxfNamedObject
	{
		public PlotPaperUnits PlotPaperUnits;
		public readonly DxfBlock OwnerBlock;

		public DxfLayout(string name)
		{
			Name = name;
			OwnerBlock = new DxfBlock(name);
		}

		public List<DxfEntity> Entities { get { return OwnerBlock.Entities; } }
	}

	public class DxfDictionary
	{
		public readonly DxfDictionaryEntryCollection Entries = new DxfDictionaryEntryCollection();
	}

	/// <summary>The names of a dictionary's entries.</summary>
	public class DxfDictionaryEntryCollection : List<string>
	{
	}
}
