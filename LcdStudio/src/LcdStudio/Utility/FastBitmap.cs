/*
 * Direct pixel access to a bitmap as 32-bit ARGB for reading and writing; fb[x, y] points at one
 * pixel until UnlockBitmap. The pixels are those of a working copy, drawn back over the bitmap at
 * UnlockBitmap, so that writes reach a bitmap that Graphics has already drawn on.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;

namespace LcdStudio.Utility
{
	/// <summary>
	/// One 32-bit ARGB pixel in memory order.
	/// </summary>
	public struct PixelData
	{
		public byte blue;
		public byte green;
		public byte red;
		public byte alpha;
	}

	public unsafe class FastBitmap
	{
		private Bitmap _Bitmap;
		private Bitmap _Work;
		private BitmapData _Data;
		private byte* _Base;

		public FastBitmap(Bitmap bitmap)
		{
			_Bitmap = bitmap;
		}

		public void LockBitmap()
		{
			_Work = new Bitmap(_Bitmap);
			_Data = _Work.LockBits(new Rectangle(0, 0, _Work.Width, _Work.Height), ImageLockMode.ReadWrite, PixelFormat.Format32bppArgb);
			_Base = (byte*)_Data.Scan0.ToPointer();
		}

		public PixelData* this[int x, int y]
		{
			get { return (PixelData*)(_Base + y * _Data.Stride + x * sizeof(PixelData)); }
		}

		public void UnlockBitmap()
		{
			_Work.UnlockBits(_Data);
			Graphics g = Graphics.FromImage(_Bitmap);
			g.CompositingMode = CompositingMode.SourceCopy;
			g.DrawImageUnscaled(_Work, 0, 0);
			g.Dispose();
			_Work.Dispose();
			_Work = null;
			_Data = null;
			_Base = null;
		}
	}
}
