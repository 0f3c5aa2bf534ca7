/*
 * A mutable three-component double vector with length, normalization, dot and cross products,
 * addition, subtraction, rotation by degrees and a perspective projection to a screen Point. Scale
 * and the X, Y, Z setters change the instance in place; every other operation returns a new Vector
 * and leaves its inputs unchanged.
 */
using System;
using System.Drawing;

namespace Math3d
{
	public class Vector
	{
		private double _x;
		private double _y;
		private double _z;

		public Vector(double X, double Y, double Z)
		{
			_x = X;
			_y = Y;
			_z = Z;
		}

		public double Length
		{
			get { return Math.Sqrt((_x * _x) + (_y * _y) + (_z * _z)); }
		}

		public double X
		{
			set { _x = value; }
			get { return _x; }
		}

		public double Y
		{
			set { _y = value; }
			get { return _y; }
		}

		public double Z
		{
			set { _z = value; }
			get { return _z; }
		}

		public void Scale(double x, double y, double z)
		{
			_x *= x;
			_y *= y;
			_z *= z;
		}

		public Vector Normalize()
		{
			// A zero-length vector divides by zero here, giving NaN components. Example: (3,0,4)
			// has length 5 and becomes (0.6,0,0.8).
			double vl = Length;
			return new Vector(_x / vl, _y / vl, _z / vl);
		}

		/// <summary>
		/// Both inputs are normalized first, so the result is the cosine of the angle between them
		/// rather than the raw dot product.
		/// </summary>
		public static double DotProduct(Vector v1, Vector v2)
		{
			v1 = v1.Normalize();
			v2 = v2.Normalize();
			return (v1.X * v2.X) + (v1.Y * v2.Y) + (v1.Z * v2.Z);
		}

		public static Vector operator -(Vector v1, Vector v2)
		{
			double x = v1.X - v2.X;
			double y = v1.Y - v2.Y;
			double z = v1.Z - v2.Z;
			return new Vector(x, y, z);
		}

		public static Vector operator +(Vector v1, Vector v2)
		{
			double x = v1.X + v2.X;
			double y = v1.Y + v2.Y;
			double z = v1.Z + v2.Z;
			return new Vector(x, y, z);
		}

		public static Vector CrossProduct(Vector v1, Vector v2)
		{
			double x = (v1.Y * v2.Z) - (v1.Z * v2.Y);
			double y = (v1.Z * v2.X) - (v1.X * v2.Z);
			double z = (v1.X * v2.Y) - (v1.Y * v2.X);
			return new Vector(x, y, z);
		}

		/// <summary>
		/// Angles are in degrees and applied about the x axis, then y, then z, each step using the
		/// previous result; rotations don't commute, so reordering the steps changes the output.
		/// </summary>
		public Vector Rotate(double X, double Y, double Z)
		{
			const double toradians = Math.PI / 180;
			double x = _x;
			double y = _y;
			double z = _z;

			double xt, yt, zt;

			double xshear = X * toradians;
			double yshear = Y * toradians;
			double zshear = Z * toradians;


			yt = y * Math.Cos(xshear) - z * Math.Sin(xshear);
			zt = z * Math.Cos(xshear) + y * Math.Sin(xshear);
			y = yt;
			z = zt;


			zt = z * Math.Cos(yshear) - x * Math.Sin(yshear);
			xt = x * Math.Cos(yshear) + z * Math.Sin(yshear);
			z = zt;
			x = xt;

			xt = x * Math.Cos(zshear) - y * Math.Sin(zshear);
			yt = y * Math.Cos(zshear) + x * Math.Sin(zshear);
			return new Vector(xt, yt, zt);
		}

		/// <summary>
		/// Divides by distance minus the scaled depth, scales by 256 and sx/sy, then offsets to
		/// (cx,cy), with y subtracted from cy. Example: x=1, z=0, ts=1, distance=512, sx=1, cx=100
		/// gives 256/512+100=100.5, truncated to 100.
		/// </summary>
		public Point MapTo2d(double distance, int cx, int cy, double sx, double sy, double ts)
		{
			int ix, iy;
			try
			{
				ix = (int)((256.0 * (_x * ts)) / (distance - (_z * ts)) * sx + cx);
				iy = (int)(cy - sy * ((256.0 * (_y * ts)) / (distance - (_z * ts))));
				return new Point(ix, iy);
			}
			catch
			{
				return Point.Empty;
			}
		}
	}
}
