/*
 * Holds a copy of a BITMAPINFOHEADER and a palette in native memory, and this object owns both.
 * Setting either one frees the old block first, and Close frees both. Width, height, depth and
 * sizes are read straight from the header.
 */
namespace MapLibNET;

using System;

internal partial class gtImageInfo : gtObject {

	public unsafe gtImageInfo () {
		bool ctor_completed = false;
try {
		m_header = (BITMAPINFOHEADER*) mapnative.nm_new((uint) sizeof (
						BITMAPINFOHEADER ));
		m_palette = null;
ctor_completed = true;
} finally { if (!ctor_completed) { __dtor (); } }
}

	public unsafe int Width () {
		return m_header->biWidth;
	}
	public unsafe int Height () {
		return m_header->biHeight;
	}
	public unsafe int Bpp () {
		return m_header->biBitCount;
	}
	public unsafe int GetByteWidth () {
		int w;
		
		w = m_header->biWidth * m_header->biBitCount;
		// Rows are padded to whole 32-bit words: a 10-pixel 24-bit row is 240 bits, and (240 + 31)
		// >> 3 = 33, masked to 32 bytes.
		return (int) ((uint) (w + 31) >> 3) & ~(0x3);
	}
	public unsafe int GetTotalByteSize () {
        return (int) m_header->biSizeImage;
	}
	public unsafe void SetBitmapInfoHeader (
			BITMAPINFOHEADER* header) {
		if (header != null) {
			void* temp;
			if (m_header != null) {
				mapnative.nm_delete (m_header);
				m_header = null;
			}
			temp = mapnative.nm_new ((uint) sizeof (BITMAPINFOHEADER));
			m_header = (BITMAPINFOHEADER*) temp;
			mapnative.nm_memcpy (temp, header, 
							sizeof (BITMAPINFOHEADER));
		}
	}
	public unsafe int PaletteSize () {
		int ret;
		uint palSize;
		palSize = m_header->biClrUsed;
			// A zero colour count means the full table for depths up to 8, so 4 bits gives 16
			// entries; above 8 bits it gives zero.
			if (palSize == 0 && m_header->biBitCount <= 8) {
				ret = 1 << m_header->biBitCount;
			}
			else {
				ret = (int) palSize;
			}
		return ret;
	}
	public unsafe RGBQUAD* GetPalette () {
		return m_palette;
	}
	/// <summary>
	/// The palette passed in becomes this object's and is freed by the next call or by Close.
	/// </summary>
	public unsafe void SetPalette (RGBQUAD* palette) {
		if (m_palette != null) {
			mapnative.nm_delete (m_palette);
			m_palette = null;
		}
		m_palette=palette;
	}
	/// <summary>
	/// Frees the header and the palette when the last reference goes.
	/// </summary>
	public override unsafe void Close () {
		if (m_header != null) {
			mapnative.nm_delete (m_header);
			m_header = null;
		}
		SetPalette (null);
	}
}
