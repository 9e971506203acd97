using UnityEngine;

namespace Evberio.Painting {
	/// <summary>
	/// Area of the picture: one line "area" of the level's xml
	/// </summary>
	public class AreaData {
		public int id;								// number of the area, colour of its pixels in N_0.png
		public int x, y, width, height;				// bounding box in pixels
		public int px, py;							// place of the number
		public float scale;							// size of the number
		public Color color;
		public SpriteRenderer number;				// number shown on the canvas
		public bool filled;
		public bool active;							// lit up as an area of the current colour
		/// <summary>
		/// FillAreaBrute sets this count, and StampAreaBlock divides by it for the painted share.
		/// </summary>
		public int pixels;							// pixels of the area

		// <area .../> as the level's xml holds it; the space before "/>" keeps the last value clean for
		// SpriteButtonFrame.PaintColor2, which reads each line with ">" replaced by " />"
		public override string ToString () {
			Color32 c = color;
			// The colour is written as RRGGBB hex and its alpha is dropped. Scale uses the
			// invariant culture so the decimal mark is always a dot.
			return "<area id=\"" + id + "\" x=\"" + x + "\" y=\"" + y + "\" width=\"" + width + "\" height=\"" + height +
				"\" px=\"" + px + "\" py=\"" + py + "\" scale=\"" + scale.ToString (System.Globalization.CultureInfo.InvariantCulture) +
				"\" color=\"" + c.r.ToString ("X2") + c.g.ToString ("X2") + c.b.ToString ("X2") + "\" />";
		}
	}
}
