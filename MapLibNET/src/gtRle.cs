/*
 * Walks a gtBitmap byte by byte and row by row, keeping shared state in step. Ity is the row, Itx
 * is the byte within it, and IterImage equals GetImage() plus Ity times GetWidthBytes(). The row,
 * byte and step moves return 1 when the new position is inside the bitmap and 0 when they run off
 * an end.
 */
using System;

namespace MapLibNET
{
	internal partial class gtRle
	{
		protected int Ity;
		protected int Stepx;
		protected int Stepy;
		protected unsafe byte* IterImage;
		protected gtBitmap ima;
		public unsafe gtRle(gtBitmap image)
		{
			ima = image;
			IterImage = ima.GetImage();
			Ity = 0;
			Itx = 0;
			Stepy = 0;
			Stepx = 0;
		}
		/// <summary>
		/// The parameterless form leaves ima null, and every movement method reads ima without
		/// checking it.
		/// </summary>
		public unsafe gtRle()
		{
			ima = null;
			IterImage = null;
			Ity = 0;
			Itx = 0;
			Stepy = 0;
			Stepx = 0;
		}
		public gtBitmap GetBitmap()
		{
			return this.ima;
		}
		public unsafe void Reset()
		{
			if (this.ima != null)
			{
				this.IterImage = this.ima.GetImage();
			}
			else
			{
				this.IterImage = null;
			}
			this.Ity = 0;
			this.Itx = 0;
		}
		public unsafe void SetByte(byte b)
		{
			*(this.Itx + this.IterImage) = b;
		}
		public unsafe int NextRow()
		{
			this.Ity++;
			if (this.Ity >= this.ima.GetHeight())
			{
				return 0;
			}
			// The pointer moves only after the bounds check, so IterImage stays on a stored row.
			this.IterImage = this.ima.GetWidthBytes() + this.IterImage;
			return 1;
		}
		public unsafe int PrevRow()
		{
			this.Ity--;
			if (this.Ity < 0)
			{
				return 0;
			}
			this.IterImage = this.IterImage - this.ima.GetWidthBytes();
			return 1;
		}
		public unsafe int NextByte()
		{
			this.Itx++;
			if (this.Itx < this.ima.GetWidthBytes())
			{
				return 1;
			}
			// Past the last byte of a row the cursor wraps to byte 0 of the next row; with 3 bytes
			// per row, Itx 2 on row 4 becomes Itx 0 on row 5.
			this.Ity++;
			if (this.Ity < this.ima.GetHeight())
			{
				this.IterImage = this.ima.GetWidthBytes() + this.IterImage;
				this.Itx = 0;
				return 1;
			}
			return 0;
		}
		public unsafe int PrevByte()
		{
			this.Itx--;
			if (this.Itx >= 0)
			{
				return 1;
			}
			this.Ity--;
			if (this.Ity >= 0)
			{
				this.IterImage = this.IterImage - this.ima.GetWidthBytes();
				this.Itx = this.ima.GetWidthBytes() - 1;
				return 1;
			}
			return 0;
		}
		public void SetSteps(int x, int y)
		{
			this.Stepx = x;
			this.Stepy = y;
		}
		public void SetSteps(int x)
		{
			this.Stepx = x;
			this.Stepy = 0;
		}
		public unsafe void GetSteps(int* x, int* y)
		{
			*(x) = this.Stepx;
			*(y) = this.Stepy;
		}
		public unsafe int NextStep()
		{
			this.Itx = this.Stepx + this.Itx;
			if (this.Itx < this.ima.GetWidthBytes())
			{
				return 1;
			}
			this.Ity = this.Stepy + this.Ity;
			if (this.Ity < this.ima.GetHeight())
			{
				// Stepy rows are skipped at once, and the offset is computed as a long before it
				// is added to the pointer.
				this.IterImage = ((long)this.ima.GetWidthBytes() * this.Stepy) + this.IterImage;
				this.Itx = 0;
				return 1;
			}
			return 0;
		}
		public unsafe int PrevStep()
		{
			this.Itx -= this.Stepx;
			if (this.Itx >= 0)
			{
				return 1;
			}
			this.Ity -= this.Stepy;
			// Both bounds are tested because a negative Stepy makes Ity grow.
			if ((this.Ity >= 0) && (this.Ity < this.ima.GetHeight()))
			{
				this.IterImage = this.IterImage - this.ima.GetWidthBytes() * this.Stepy;
				this.Itx = this.ima.GetWidthBytes() - 1;
				return 1;
			}
			return 0;
		}
		public unsafe void SetY(int y)
		{
			// An out-of-range y is ignored, and Itx keeps its value either way.
			if ((y >= 0) && (y < this.ima.GetHeight()))
			{
				this.Ity = y;
				this.IterImage = this.ima.GetWidthBytes() * y + this.ima.GetImage();
			}
		}
		public int GetY()
		{
			return this.Ity;
		}
		public unsafe int GetBitmapWidth()
		{
			// biWidth is in pixels, unlike GetWidthBytes, which the movement methods use.
			return this.ima.GetBitmapInfo()->bmiHeader.biWidth;
		}
		public unsafe short GetBitmapDepth()
		{
			return (short)this.ima.GetBitmapInfo()->bmiHeader.biBitCount;
		}

		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
