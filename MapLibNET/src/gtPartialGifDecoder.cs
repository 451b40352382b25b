/*
 * Loads GIF files through a new gtCodecPartialGif for each call, whole or windowed, and copies its
 * error before releasing it. The header probe reads the 13-byte screen descriptor and any global
 * colour table without decoding. From these it builds a BITMAPINFOHEADER, with the depth DepthOf
 * gives for the colour count, and a matching palette. It then seeks back to the start.
 */
namespace MapLibNET;

using System;

internal partial class gtPartialGifDecoder : gtImageDecoder
{

	protected override gtBitmap _Load (gtFile hFile,
			gtWindow window) {
		gtCodecPartialGif decoder;
		gtBitmap temp;
		int x0, width, height;
		int y0;

		x0 = window.GetLeft ();
		y0 = window.GetTop ();
		width = window.GetWidth ();
		height = window.GetHeight ();

		decoder = new gtCodecPartialGif ();

		temp = decoder.PartialDecode (hFile, x0, y0, width, height);
		m_copy_err (decoder);

		// The codec is destroyed only when its last reference goes and the process is not shutting
		// down.
		if (decoder != null && !Environment.HasShutdownStarted) {
		    if (decoder.ReleaseObject () == 0) {
		        decoder.__dtor ();
			}
		}
		return temp;
	}

	public override gtCodecInfo GetCodecInfo () {
		return gtCodecInfo.Shared (ref ms_codecInfo, "GIF", "Graphics Interchange Format", "*.gif", "image/gif", true, false, true);
	}

	/// <summary>
	/// Size, depth and global colour table from the GIF header, as the decoded bitmap will have
	/// them; the file is left where it was.
	/// </summary>
	protected override unsafe gtImageInfo _GetImageInfo (gtFile hFile) {
		BITMAPINFOHEADER header;
		byte* screen = stackalloc byte[13];
		byte* rgb = stackalloc byte[768];
		RGBQUAD* palette = null;
		gtImageInfo info = null;
		int start = hFile.Tell ();
		int colors = 0;
		int i;

		if (hFile.Read ((void*) screen, 13) == 13 && screen[0] == 'G' && screen[1] == 'I' && screen[2] == 'F') {
			if ((screen[10] & 0x80) != 0) {
				// The low three bits give the table size as 2 to the power (bits + 1): a field of
				// 7 gives 2 << 7 = 256 entries, or 768 bytes, which fills rgb.
				colors = 2 << (screen[10] & 7);
				hFile.Read ((void*) rgb, colors * 3);
			}
			header = new BITMAPINFOHEADER ();
			header.biSize = 40;
			// Width and height are little-endian 16-bit values at offsets 6 and 8 of the screen
			// descriptor.
			header.biWidth = screen[6] | screen[7] << 8;
			header.biHeight = screen[8] | screen[9] << 8;
			header.biPlanes = 1;
			header.biBitCount = (ushort) gtCodecPartialGif.DepthOf (colors);
			header.biSizeImage = (uint) (((header.biWidth * header.biBitCount + 31) >> 3 & ~3) * header.biHeight);
			header.biClrUsed = (uint) colors;
			info = new gtImageInfo ();
			info.SetBitmapInfoHeader (&header);
			if (colors > 0) {
				palette = (RGBQUAD*) mapnative.nm_new ((uint) (colors * sizeof (RGBQUAD)));
				for (i = 0; i < colors; i++) {
					// GIF stores red, green and blue in that order; each triple becomes an RGBQUAD
					// entry with a zero reserved byte.
					palette[i].rgbRed = rgb[i * 3];
					palette[i].rgbGreen = rgb[i * 3 + 1];
					palette[i].rgbBlue = rgb[i * 3 + 2];
					palette[i].rgbReserved = 0;
				}
			}
			info.SetPalette (palette);
		}
		hFile.Seek (start, 0);
		return info;
	}

	protected override gtBitmap _Load (gtFile hFile) {
		gtCodecPartialGif decoder;
		gtBitmap temp;

		decoder = new gtCodecPartialGif ();

		temp = decoder.PartialDecode (hFile, -1, -1, -1, -1);
		m_copy_err (decoder);

		if (decoder != null && !Environment.HasShutdownStarted) {
		    if (decoder.ReleaseObject () == 0) {
		        decoder.__dtor ();
			}
		}
		return temp;
	}

}
