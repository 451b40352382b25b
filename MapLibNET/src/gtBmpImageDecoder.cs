/*
 * Adapts the BMP codec to the generic decoder interface. Each load runs on the one codec created
 * in the constructor, then copies that codec's error state into this decoder. The header probe
 * reads the headers and palette, then seeks back to where it began. The codec info is built once
 * into a static field that all instances share.
 */
namespace MapLibNET;

using System;

internal partial class gtBmpImageDecoder : gtImageDecoder
{
    private static gtCodecInfo ms_codecInfo = null;

	gtCodecBmp m_decoder;
	public gtBmpImageDecoder()
	{
	bool ctor_completed = false;
try {
		m_decoder = new gtCodecBmp();
ctor_completed = true;
} finally { if (!ctor_completed) { __dtor(); } }
}

	protected override gtBitmap _Load (gtFile hFile,
			gtWindow window) {
		gtBitmap temp;

		// The window's four values go straight to the codec, which trims them to the image; all
		// four at -1 give the whole image.
		temp = m_decoder.PartialDecodeBmp (hFile,
				window.GetLeft (), window.GetTop (),
				window.GetWidth (), window.GetHeight ());

		m_copy_err (m_decoder);

		return temp;
	}
	protected override gtBitmap _Load (gtFile hFile) {
		gtBitmap temp = new gtBitmap ();

		m_decoder.Decode (hFile, temp);

		m_copy_err (m_decoder);

		return temp;
	}
	public override gtCodecInfo GetCodecInfo () {
		return gtCodecInfo.Shared (ref ms_codecInfo, "BMP", "Windows Bitmap", "*.bmp", "image/bmp", true, false, true);
	}
	/// <summary>
	/// Reads the headers and the palette; the file is left where it was.
	/// </summary>
	protected override unsafe gtImageInfo _GetImageInfo (gtFile hFile) {
		BITMAPINFOHEADER header;
		gtImageInfo info = null;
		RGBQUAD* palette = null;
		int start = hFile.Tell ();

		if (m_decoder.ReadHeader (hFile, &header) >= 0) {
			info = new gtImageInfo ();
			info.SetBitmapInfoHeader (&header);
			if (info.PaletteSize () > 0) {
				palette = (RGBQUAD*) mapnative.nm_new ((uint) (info.PaletteSize () * sizeof (RGBQUAD)));
				hFile.Read ((void*) palette, info.PaletteSize () * sizeof (RGBQUAD));
			}
			info.SetPalette (palette);
		}
		hFile.Seek (start, 0);
		return info;
	}
public void DestroyBmpImageDecoder()
{
    System.GC.SuppressFinalize(this);
}
}
