/*
 * Holds three integer values, set once by the constructor and exposed read-only as p1, p2, p3.
 */
namespace Math3d
{
	internal class Triangle
	{
		private int _p1;
		private int _p2;
		private int _p3;
		public Triangle(int p1, int p2, int p3)
		{
			_p1 = p1;
			_p2 = p2;
			_p3 = p3;
		}

		public int p1
		{
			get { return _p1; }
		}

		public int p2
		{
			get { return _p2; }
		}

		public int p3
		{
			get { return _p3; }
		}
	}
}
