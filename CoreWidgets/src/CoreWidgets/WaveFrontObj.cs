using System.IO;
using System.Collections;
using System.Globalization;
using Math3d;

namespace CoreWidgets
{
	/// <summary>
	/// Summary description for WaveFrontObj.
	/// </summary>
	internal class WaveFrontObj
	{
		protected ArrayList _Vectors;
		protected ArrayList _RotatedVectors;
		protected ArrayList _Rectangles;
		protected ArrayList _2dVectors;
		protected ArrayList _Distance;
		protected ArrayList _Order;
    //Pascal loads obj and created a tpolygon record that contains a THueIndx, 
    //_Vector and order records. I Didn't do that. Instead I Created another ArrayList that stored
    // the distance.  I wanted to keep the Polygon records seperated.

		public void SortFaces() 
		{
			_Order = new ArrayList();
			_Distance = new ArrayList();
			int count = Faces.Count;
			int i;
			double dist;
			int[] items;
			int j;
			// sum the Z of each face's vertices
			for(i=0;i<count;i++)
			{
				dist=0;

				items = (int[]) Faces[i];
				for(j=0;j<items.Length;j++)
				{
					dist+=((Vector)RotatedVectors[items[j]]).Z;
				}
				_Distance.Add(dist);
				_Order.Add(i);
			}
				
			// sort using a bubble sort
			bool swapped=false;
			do
			{
				swapped=false;
				for(int k=0;k<count-1;k++)
				{
					//do the drawing in the smallest to largest order..
					if ((double)_Distance[(int)_Order[k]] > (double)_Distance[(int)_Order[k+1]] )
					{
						int tmp=(int)_Order[k];
						_Order[k]=_Order[k+1];
						_Order[k+1]=tmp;
						swapped=true;
					}
				}
			}
			while(swapped);
		}


    #region propeties

    /// <summary>
    /// Gets the rectangles.
    /// </summary>
    public ArrayList Faces
    {
      get { return _Rectangles; }

    }

    public ArrayList Order 
    {
      get { return _Order; }
    }

    /// <summary>
    /// Gets the 2d vectors.
    /// </summary>
    public ArrayList Vectors2D
    {
      get { return _2dVectors; }
    }

    /// <summary>
    /// Gets the _Vectors.
    /// </summary>
    public ArrayList Vectors
    {
      get { return _Vectors; }
    }

    /// <summary>
    /// Gets the Rotated _Vectors.
    /// </summary>
    public ArrayList RotatedVectors
    {
      get { return _RotatedVectors; }
    }

    #endregion

    /// <summary>
    /// Map2d - Maps 3d to 2d.  Re-distributed the array, skewing vertices, and sets the origin. 
    /// Distance - preferred value of 6 - this is the distance use to calculate the 3rd dimension,
    /// values that are close to 1 - and will skew one side. The bigger the #, the more 2d and the 
    /// more predictable - the less pixels the object will take up.  
    /// I seem to get poor color graphs at distances less than 8..
    /// </summary>
		public void Map2d(
			double Distance, 
			int halfx, 
			int halfy, 
			double sx,
			double sy, 
			double ts)
		{
      _2dVectors = new ArrayList();

			for(int i=0;i<_Vectors.Count;i++)
			{
				_2dVectors.Add(
          ((Vector)_RotatedVectors[i]).MapTo2d(
            Distance,
            halfx,
            halfy,
            sx,
            sy,
            ts)
          );
			}
		}

		public void Rotate(double x, double y, double z) 
		{
			_RotatedVectors.Clear();
			for(int i=0;i<_Vectors.Count;i++)
				_RotatedVectors.Add(((Vector)_Vectors[i]).Rotate(x,y,z));
		}

		public void Scale(double x, double y, double z) 
		{
			for(int i=0;i<_Vectors.Count;i++)
				((Vector)_Vectors[i]).Scale(x,y,z);
		}

		public WaveFrontObj() 
		{
			_Vectors = new ArrayList();
			_RotatedVectors = new ArrayList();
			_Rectangles = new ArrayList();
		}

		public static WaveFrontObj Load(string filename) 
		{
			WaveFrontObj output = new WaveFrontObj();
			using (StreamReader s = File.OpenText(filename))
			// read in the object data into the arrays
			while(true) 
			{
				string l = s.ReadLine();
				if (l==null) break;

				// Tokens are split on any run of spaces or tabs, ignoring those at either end.
				string[] tokens = System.Text.RegularExpressions.Regex.Split(l.Trim(), @"\s+");
				switch(tokens[0]) 
				{
					case "v":
						HandleVector(output,tokens);
						break;
					case "f":
						HandleFacet(output,tokens);
						break;
				}
			}
			
			// rotate and scale into place
			output.Rotate(0,0,0);
			return output;
		}

		private static void HandleFacet(WaveFrontObj obj, string[] Line) 
		{
			int [] pres = new int[Line.Length-1];

			for(int i=1;i<Line.Length;i++) 
			{
				string a= Line[i];
				// handle objects from lightwave
				string[] subgroup = a.Split("/".ToCharArray());
				a = subgroup[0];

				pres[i-1] = int.Parse(a)-1;
			}

			obj._Rectangles.Add(pres);
		}

		private static void HandleVector(WaveFrontObj obj, string[] Line) 
		{
			double x,y,z;
			//this will fix the decimal point issue..
			CultureInfo currentCulture = new CultureInfo("EN-US");
			x = double.Parse(Line[1],currentCulture);
			y = double.Parse(Line[2],currentCulture);
			z = double.Parse(Line[3],currentCulture);
			obj._Vectors.Add(new Vector(x,y,z));
		}
	}
}
