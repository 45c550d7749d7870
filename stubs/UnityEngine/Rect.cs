// Stand-in for the Unity engine's Rect: an axis-aligned 2D rectangle.
namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's Rect, this stub defines no == operator for comparing rectangles.
	/// </summary>
	public struct Rect
	{
		public float x;
		public float y;
		public float width;
		public float height;

		public Rect(float x, float y, float width, float height)
		{
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}

		public float xMin
		{
			get { return x; }
			set { float max = xMax; x = value; width = max - value; }
		}

		public float yMin
		{
			get { return y; }
			set { float max = yMax; y = value; height = max - value; }
		}

		public float xMax
		{
			get { return x + width; }
			set { width = value - x; }
		}

		public float yMax
		{
			get { return y + height; }
			set { height = value - y; }
		}

		public bool Contains(Vector2 point)
		{
			return point.x >= xMin && point.x < xMax && point.y >= yMin && point.y < yMax;
		}
	}
}
