namespace MapLibNET;

using System;

internal partial class gtBmpImageDecoder : gtImageDecoder
{
    private static gtCodecInfo ms_codecInfo = null;

	gtCodecBmp m_decoder;
	public gtBmpImageDecoder()
	{
	bool ___rt_b = false;
try {
		m_decoder = new gtCodecBmp();
___rt_b = true;
} finally { if (!___rt_b) { DestroyImageDecoder(); } }
}

	/// <summary>
	/// Decodes only the window given by its left, top, width and height; errors from the codec are
	/// copied onto this decoder.
	/// </summary>
	protected override gtBitmap _Load (gtFile hFile,
			gtWindow window) {
		gtBitmap temp;

		temp = m_decoder.PartialDecodeBmp (hFile,
				window.GetLeft (), window.GetTop (),
				window.GetWidth (), window.GetHeight ());

		m_copy_err (m_decoder);

		return temp;
	}
	/// <summary>
	/// Decodes the whole file into a new bitmap; the bitmap is returned even if decoding set an
	/// error, so callers should check it.
	/// </summary>
	protected override gtBitmap _Load (gtFile hFile) {
		gtBitmap temp = new gtBitmap ();

		m_decoder.Decode (hFile, temp);

		m_copy_err (m_decoder);

		return temp;
	}
public void DestroyBmpImageDecoder()
{
    System.GC.SuppressFinalize(this);
    Finalize();
}
}
