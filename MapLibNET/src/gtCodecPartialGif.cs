using System;

namespace MapLibNET
{
	internal partial class gtCodecPartialGif : gtObject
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
		private int m_dstLine;
		private int m_srcLine;
		private gtWindow m_window;
		public static gtBitmap PartialDecodeGif(gtFile hfile, int x0, int y0, int width, int height)
		{
			gtCodecPartialGif pCodec = new gtCodecPartialGif();
			gtBitmap result = pCodec.PartialDecode(hfile, x0, y0, width, height);
			if ((pCodec != null) && (!Environment.HasShutdownStarted) && (pCodec.ReleaseObject() == 0))
			{
				pCodec.__dtor();
			}
			return result;
		}
		/// <summary>
		/// Bits per pixel of the bitmap a GIF with this many colours decodes to.
		/// </summary>
		public static int DepthOf(int colors)
		{
			if (colors <= 2)
			{
				return 1;
			}
			return (colors <= 16) ? 4 : 8;
		}

		/// <summary>
		/// Decodes the first image of a GIF file into a new bitmap of the window x0, y0, width,
		/// height (rows counted from the top, trimmed to the image); all four -1 give the whole
		/// image. The bitmap has 1, 4 or 8 bits per pixel after the size of the colour table. A file
		/// that is no GIF gives null and error 10011.
		/// </summary>
		public unsafe gtBitmap PartialDecode(gtFile hFile, int x0, int y0, int width, int height)
		{
			byte* screen = stackalloc byte[13];
			byte* desc = stackalloc byte[9];
			byte* rgb = stackalloc byte[768];
			byte block;
			int colors = 0;
			int imgWidth, imgHeight;
			gtRle iter;
			gtBitmap result;

			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			if (hFile.Read((void*)screen, 13) != 13 || screen[0] != 'G' || screen[1] != 'I' || screen[2] != 'F')
			{
				this.m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
				return null;
			}
			if ((screen[10] & 0x80) != 0)
			{
				colors = 2 << (screen[10] & 7);
				hFile.Read((void*)rgb, colors * 3);
			}
			// Extension blocks (0x21, label, sub-blocks) before the first image are skipped.
			for (;;)
			{
				if (hFile.Read((void*)&block, 1) != 1 || (block != 0x2C && block != 0x21))
				{
					this.m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
					return null;
				}
				if (block == 0x2C)
				{
					break;
				}
				hFile.Read((void*)&block, 1);
				m_skip_blocks(hFile);
			}
			hFile.Read((void*)desc, 9);
			imgWidth = desc[4] | desc[5] << 8;
			imgHeight = desc[6] | desc[7] << 8;
			if ((desc[8] & 0x80) != 0)
			{
				colors = 2 << (desc[8] & 7);
				hFile.Read((void*)rgb, colors * 3);
			}
			m_interlaced = desc[8] & 0x40;
			m_window = gtWindow.Clip(x0, y0, width, height, imgWidth, imgHeight);
			if (m_window.GetWidth() <= 0 || m_window.GetHeight() <= 0)
			{
				this.m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
				result = null;
			}
			else
			{
				m_subImage = new gtBitmap(m_window.GetWidth(), m_window.GetHeight(), DepthOf(colors));
				m_subImage.SetPalette((rgb_color*)rgb, colors);
				m_iheight = imgHeight;
				m_iypos = 0;
				m_istep = 8;
				m_ipass = 0;
				m_srcLine = 0;
				iter = new gtRle(m_subImage);
				m_decoder(hFile, iter, imgWidth);
				result = m_subImage;
				m_subImage = null;
			}
			if ((m_window != null) && (!Environment.HasShutdownStarted) && (m_window.ReleaseObject() == 0))
			{
				m_window.__dtor();
			}
			m_window = null;
			return result;
		}

		/// <summary>
		/// Skips data sub-blocks up to the block of length 0 that ends them.
		/// </summary>
		private unsafe void m_skip_blocks(gtFile hFile)
		{
			byte count;
			while (hFile.Read((void*)&count, 1) == 1 && count != 0)
			{
				hFile.Seek(count, 1);
			}
		}

		/// <summary>
		/// Next code of m_curr_size bits from the data sub-blocks, lowest bit first; the end of the
		/// data gives the end code.
		/// </summary>
		private unsafe short m_get_next_code(gtFile hFile)
		{
			int ret;

			if (m_nbits_left == 0)
			{
				if (!m_next_byte(hFile))
				{
					return m_ending;
				}
				m_nbits_left = 8;
			}
			ret = m_b1 >> (8 - m_nbits_left);
			while (m_curr_size > m_nbits_left)
			{
				if (!m_next_byte(hFile))
				{
					return m_ending;
				}
				ret |= m_b1 << m_nbits_left;
				m_nbits_left += 8;
			}
			m_nbits_left -= m_curr_size;
			return (short)(ret & ((1 << m_curr_size) - 1));
		}

		/// <summary>
		/// Takes the next data byte into m_b1, reading the next sub-block when the current one is
		/// used up; false at the block of length 0 or the end of the file.
		/// </summary>
		private unsafe bool m_next_byte(gtFile hFile)
		{
			byte count;

			if (m_navail_bytes <= 0)
			{
				if (hFile.Read((void*)&count, 1) != 1 || count == 0)
				{
					return false;
				}
				m_navail_bytes = count;
				m_bytes_inx = 0;
				fixed (byte* buff = m_arrays.byte_buff)
				{
					hFile.Read((void*)buff, count);
				}
			}
			m_b1 = m_arrays.byte_buff[m_bytes_inx++];
			m_navail_bytes--;
			return true;
		}

		/// <summary>
		/// LZW decoding of the image data into lines of linewidth index bytes, each handed to
		/// m_out_line.
		/// </summary>
		private unsafe void m_decoder(gtFile hFile, gtRle iter, int linewidth)
		{
			byte size;
			byte* line;
			byte* bufptr;
			int bufcnt, c, code, oc, fc;

			if (hFile.Read((void*)&size, 1) != 1 || size < 2 || size > 8)
			{
				this.m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
				return;
			}
			m_clear = (short)(1 << size);
			m_ending = (short)(m_clear + 1);
			m_newcodes = (short)(m_ending + 1);
			m_slot = m_newcodes;
			m_curr_size = (short)(size + 1);
			m_top_slot = (short)(1 << m_curr_size);
			m_navail_bytes = 0;
			m_nbits_left = 0;
			oc = 0;
			fc = 0;
			line = (byte*)Module.@new((uint)linewidth);
			bufptr = line;
			bufcnt = linewidth;
			fixed (byte* stack = m_arrays.stack, suffix = m_arrays.suffix)
			fixed (ushort* prefix = m_arrays.prefix)
			{
				byte* sp = stack;
				while ((c = m_get_next_code(hFile)) != m_ending)
				{
					if (c == m_clear)
					{
						// A clear code starts a new table at the first code size.
						m_curr_size = (short)(size + 1);
						m_slot = m_newcodes;
						m_top_slot = (short)(1 << m_curr_size);
						while ((c = m_get_next_code(hFile)) == m_clear)
						{
						}
						if (c == m_ending)
						{
							break;
						}
						if (c >= m_slot)
						{
							c = 0;
						}
						oc = fc = c;
						*sp++ = (byte)c;
					}
					else
					{
						code = c;
						if (code >= m_slot)
						{
							// A code not yet in the table is the previous string plus its own first
							// character.
							if (code > m_slot)
							{
								this.m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
								break;
							}
							code = oc;
							*sp++ = (byte)fc;
						}
						while (code >= m_newcodes)
						{
							*sp++ = suffix[code];
							code = prefix[code];
						}
						*sp++ = (byte)code;
						if (m_slot < m_top_slot)
						{
							suffix[m_slot] = (byte)code;
							prefix[m_slot] = (ushort)oc;
							m_slot++;
						}
						if (m_slot >= m_top_slot && m_curr_size < 12)
						{
							m_top_slot <<= 1;
							m_curr_size++;
						}
						fc = code;
						oc = c;
					}
					// The stack holds the string last character first.
					while (sp > stack)
					{
						*bufptr++ = *--sp;
						if (--bufcnt == 0)
						{
							m_out_line(iter, line, linewidth);
							bufptr = line;
							bufcnt = linewidth;
						}
					}
				}
			}
			Module.delete(line);
		}

		/// <summary>
		/// Stores one decoded line (one index byte per pixel) when its row lies in the window: the
		/// window's columns are moved to the front and packed to the bitmap's depth, and the row goes
		/// bottom-up into the bitmap. Then it steps to the next row, through the four passes when
		/// the image is interlaced.
		/// </summary>
		private unsafe void m_out_line(gtRle iter, byte* pixels, int linelen)
		{
			int row = (m_interlaced != 0) ? m_iypos : m_srcLine;
			int depth = iter.GetBitmapDepth();
			int width = m_window.GetWidth();
			byte* src = pixels + m_window.GetLeft();
			int col, shift;
			byte index;

			if (row >= m_window.GetTop() && row <= m_window.GetBottom())
			{
				for (col = 0; col < width; col++)
				{
					index = src[col];
					if (depth < 8)
					{
						shift = 8 - depth - ((col * depth) & 7);
						if (shift == 8 - depth)
						{
							pixels[(col * depth) >> 3] = 0;
						}
						pixels[(col * depth) >> 3] |= (byte)((index & ((1 << depth) - 1)) << shift);
					}
					else
					{
						pixels[col] = index;
					}
				}
				m_dstLine = m_window.GetBottom() - row;
				iter.SetY(m_dstLine);
				iter.SetRow(pixels, (width * depth + 7) >> 3);
			}
			if (m_interlaced != 0)
			{
				// The four passes start at rows 0, 4, 2 and 1 and step 8, 8, 4 and 2.
				m_iypos += m_istep;
				while (m_iypos >= m_iheight && m_ipass < 3)
				{
					m_ipass++;
					m_iypos = 8 >> m_ipass;
					m_istep = 16 >> m_ipass;
				}
			}
			else
			{
				m_srcLine++;
			}
		}

		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
