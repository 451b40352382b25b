/*
 * Stores one decoded GIF line, one palette index per byte, into the bitmap behind a gtRle
 * iterator. Below 8 bits per pixel, the indices are first packed in place at the front of the
 * buffer, high bits first. The row then goes either where the interlace state m_iypos, m_istep,
 * m_ipass and m_iheight points, or to the iterator's current row, which then steps back one row.
 */
using System;

namespace MapLibNET
{
	internal class gtCodecGif : gtObject
	{
		private short m_curr_size;
		private short m_clear;
		private short m_ending;
		private short m_newcodes;
		private short m_top_slot;
		private short m_slot;
		private int m_interlaced;
		private int m_iypos;
		private int m_istep;
		private int m_iheight;
		private int m_ipass;
		private short m_navail_bytes;
		private short m_nbits_left;
		private byte m_b1;
		private gif_arrays m_arrays;
		private int m_bytes_inx;
		public gtCodecGif()
		{
		}
		private unsafe void m_out_line(gtRle iter, byte* pixels, int linelen)
		{
			int iCol;
			byte* pSetBit;
			short iDepth;
			int iPos;
			byte mask;
			byte bit;
			byte nbit;
			byte nibble_shift;
			int iWidth = iter.GetBitmapWidth();
			iDepth = iter.GetBitmapDepth();
			if (iDepth < 8)
			{
				iCol = 0;
				if (0 < iWidth)
				{
					iPos = 0;
					int nextPos = iDepth;
					do
					{
						pSetBit = iPos / 8 + pixels;
						switch (iDepth)
						{
							case 4:
								{
									// Even columns go to the high nibble: column 0 shifts by 4 and
									// column 1 by 0, both into byte 0.
									nibble_shift = (byte)((1 - iCol % 2) * 4);
									mask = (byte)((byte)~(15u << nibble_shift) & *pSetBit);
									*pSetBit = mask;
									*(sbyte*)pSetBit = (sbyte)((*(iCol + pixels) & 15) << nibble_shift | mask);
								}
								break;

							case 1:
								{
									bit = (byte)(7 - iCol % 8);
									nbit = (byte)((byte)~(1u << bit) & *pSetBit);
									*pSetBit = nbit;
									*(sbyte*)pSetBit = (sbyte)((*(iCol + pixels) & 1) << bit | nbit);
								}
								break;
						}
						iCol++;
						iPos += nextPos;
					} while (iCol < iWidth);
				}
			}
			if (m_interlaced != 0)
			{
				// Bitmap rows count from the bottom: with m_iheight 10, line position 0 lands in
				// row 9.
				int iRow = -1 - m_iypos + m_iheight;
				if ((iRow >= 0) && (iRow < iter.GetBitmap().GetHeight()))
				{
					iter.SetY(iRow);
					iter.SetRow(pixels, linelen);
				}
				m_iypos = m_istep + m_iypos;
				if (m_iypos >= m_iheight)
				{
					// On a wrap, the first pass change keeps the step and later ones halve it, and
					// the line restarts at half the step. From a step of 8 this gives rows 4, 2
					// and 1.
					do
					{
						int pass = m_ipass;
						m_ipass++;
						if (pass > 0)
						{
							m_istep /= 2;
						}
						m_iypos = m_istep / 2;
					} while (m_iypos > m_iheight);
				}
			}
			else if (iter.ItOK() != 0)
			{
				iter.SetRow(pixels, linelen);
				iter.PrevRow();
			}
			else
			{
				this.m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
			}
		}

		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
