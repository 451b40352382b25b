namespace MapLibNET;

using System;


internal partial class gtCodecBmp : gtObject
{
    /// <summary>
    /// Opens the path for writing, saves, then releases the file; the file is closed only when its
    /// reference count reaches zero.
    /// </summary>
    public static void SaveBmp(gtBitmap image, gtString strPathName) {
		gtFile file = new gtFile();
		
		file.Open(strPathName,InputOutput.omWrite);
		MapLibNET.gtCodecBmp.SaveBmp(image, file);

		if (file != null && !Environment.HasShutdownStarted) {
		    if (file.ReleaseObject () == 0) {
		        file.__dtor();
		    }
		}
	}
    /// <summary>
    /// Reads the whole BMP file into image.
    /// </summary>
    public void Decode(gtFile hFile, gtBitmap image) {
		m_decode(hFile, image, -1, -1, -1, -1);
	}

    /// <summary>
    /// Reads the window x0, y0, width, height of a BMP file, rows counted from the top, into a new
    /// bitmap; all four -1 give the whole image. The window is trimmed to the image.
    /// </summary>
    public gtBitmap PartialDecodeBmp(gtFile hFile, int x0, int y0, int width, int height) {
		gtBitmap image = new gtBitmap();

		m_decode(hFile, image, x0, y0, width, height);
		return image;
	}

    /// <summary>
    /// Writes the BITMAPFILEHEADER, then the DIB as it stands in memory: header, palette and rows.
    /// </summary>
    public static unsafe void SaveBmp(gtBitmap image, gtFile file) {
		byte* fileHeader = stackalloc byte[14];
		int headerSize = *(int*) image.GetBitmapInfo();
		int bitsOffset = 14 + headerSize + image.GetPaletteSize();

		fileHeader[0] = (byte) 'B';
		fileHeader[1] = (byte) 'M';
		*(int*) (fileHeader + 2) = bitsOffset + image.GetImageSize();	/*bfSize*/
		*(int*) (fileHeader + 6) = 0;					/*bfReserved1, bfReserved2*/
		*(int*) (fileHeader + 10) = bitsOffset;				/*bfOffBits*/
		file.Write((void*) fileHeader, 14);
		file.Write(image.GetDIB(), headerSize + image.GetPaletteSize());
		file.Write((void*) image.GetImage(), image.GetImageSize());
	}

    /// <summary>
    /// Reads the file header and the BITMAPINFOHEADER at the current position and leaves the file
    /// at the palette. Returns the offset of the rows from the file header, or -1 with error 10011
    /// when the file is no uncompressed BMP of 1, 4, 8 or 24 bits.
    /// </summary>
    public unsafe int ReadHeader(gtFile hFile, BITMAPINFOHEADER* header) {
		byte* fileHeader = stackalloc byte[14];
		int depth;

		if (hFile.Read((void*) fileHeader, 14) != 14 || fileHeader[0] != 'B' || fileHeader[1] != 'M'
				|| hFile.Read((void*) header, 40) != 40 || *(int*) header < 40) {
			m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
			return -1;
		}
		depth = *(ushort*) ((byte*) header + 14);
		if (*(int*) ((byte*) header + 16) != 0 || (depth != 1 && depth != 4 && depth != 8 && depth != 24)) {
			m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
			return -1;
		}
		// A longer (V4 or V5) header has the same first 40 bytes.
		if (*(int*) header > 40) {
			hFile.Seek(*(int*) header - 40, 1);
		}
		return *(int*) (fileHeader + 10);
	}

	private unsafe void m_decode(gtFile hFile, gtBitmap image, int x0, int y0, int width, int height) {
		BITMAPINFOHEADER header;
		byte* line;
		byte* dst;
		int start, bitsOffset, bmpWidth, bmpHeight, rows, depth, colors, lineBytes;
		int i, row, fileRow, col, sx, shift, mask;

		if (m_err_num != 0) {
			m_clear_err0();
		}
		start = hFile.Tell();
		bitsOffset = ReadHeader(hFile, &header);
		if (bitsOffset < 0) {
			return;
		}
		bmpWidth = *(int*) ((byte*) &header + 4);
		bmpHeight = *(int*) ((byte*) &header + 8);
		depth = *(ushort*) ((byte*) &header + 14);
		// A negative height marks rows stored top-down.
		rows = (bmpHeight < 0) ? -bmpHeight : bmpHeight;
		gtWindow window = gtWindow.Clip(x0, y0, width, height, bmpWidth, rows);
		x0 = window.GetLeft();
		y0 = window.GetTop();
		width = window.GetWidth();
		height = window.GetHeight();
		if (window != null && !Environment.HasShutdownStarted && window.ReleaseObject() == 0) {
			window.__dtor();
		}
		if (width <= 0 || height <= 0) {
			m_set_err(10003, Module.ERRMSG_INVALID_ARGUMENT);
			return;
		}
		image.Create(width, height, depth);
		if (m_copy_err(image) != 0) {
			return;
		}
		colors = *(int*) ((byte*) &header + 32);
		if (colors == 0 && depth <= 8) {
			colors = 1 << depth;
		}
		if (colors > image.GetPaletteSize() >> 2) {
			colors = image.GetPaletteSize() >> 2;
		}
		hFile.Read((void*) ((byte*) image.GetBitmapInfo() + 40), colors << 2);
		lineBytes = (bmpWidth * depth + 31) >> 3 & ~3;
		line = (byte*) Module.@new((uint) lineBytes);
		// The rows are read in the order the file stores them; the bitmap keeps its bottom row
		// first.
		for (i = 0; i < height; i++) {
			row = (bmpHeight < 0) ? i : height - 1 - i;
			fileRow = (bmpHeight < 0) ? y0 + row : rows - 1 - (y0 + row);
			hFile.Seek(start + bitsOffset + fileRow * lineBytes, 0);
			if (hFile.Read((void*) line, lineBytes) != lineBytes) {
				m_set_err(10011, Module.ERRMSG_INVALID_IMAGE_FORMAT);
				break;
			}
			dst = image.GetImage() + (height - 1 - row) * image.GetWidthBytes();
			if (depth >= 8) {
				Module.gt_memcpy((void*) dst, (void*) (line + x0 * (depth >> 3)), width * (depth >> 3));
				continue;
			}
			mask = (1 << depth) - 1;
			for (col = 0; col < width; col++) {
				sx = x0 + col;
				shift = 8 - depth - ((col * depth) & 7);
				dst[(col * depth) >> 3] |= (byte) (((line[(sx * depth) >> 3] >> (8 - depth - ((sx * depth) & 7))) & mask) << shift);
			}
		}
		Module.delete(line);
	}

    public void DestroyCodecBmp()
    {
        System.GC.SuppressFinalize(this);
    }
}
