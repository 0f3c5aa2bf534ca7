/*
 * Stores a start and end integer pair, set at construction, read-only afterward.
 */
namespace Math3d
{
	internal class Vertex
	{
		private int _start;
		private int _end;
		public Vertex(int start, int end)
		{
			_end = end;
			_start = start;
		}

		public int Start
		{
			get { return _start; }
		}

		public int End
		{
			get { return _end; }
		}
	}
}
