namespace Evberio.Painting {
	/// <summary>
	/// Integer point: a pixel of the canvas or a cell of the matrix
	/// </summary>
	public struct Point {
		public int x, y;

		public Point (int _x, int _y) {
			x = _x;
			y = _y;
		}

		/// <summary>
		/// A new value is returned on every call.
		/// </summary>
		public static Point zero {
			get { return new Point (0, 0); }
		}

		public static bool operator == (Point _a, Point _b) {
			return _a.x == _b.x && _a.y == _b.y;
		}

		public static bool operator != (Point _a, Point _b) {
			return !(_a == _b);
		}

		// squared distance between points, no root needed to compare
		public static int DistanceSquared (Point _a, Point _b) {
			// Squared values keep comparisons exact in integers. Each difference must stay below
			// about 46341, or its square overflows int.
			int dx = _a.x - _b.x;
			int dy = _a.y - _b.y;
			return dx * dx + dy * dy;
		}
	}
}
