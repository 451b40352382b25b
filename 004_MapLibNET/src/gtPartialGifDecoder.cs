namespace MapLibNET;

using System;

internal partial class gtPartialGifDecoder : gtImageDecoder
{
    private static gtCodecInfo ms_codecInfo = null;

	/// <summary>
	/// Errors are copied before the decoder is released, since the decoder may be destroyed.
	/// </summary>
	protected override gtBitmap _Load (gtFile hFile,
			gtWindow window) {
		gtCodecPartialGif decoder;
		gtBitmap temp;
		int x0, width, heigth;
		int y0;

		x0 = window.GetLeft ();
		y0 = window.GetTop ();
		width = window.GetWidth ();
		heigth = window.GetHeight ();

		decoder = new gtCodecPartialGif ();

		temp = decoder.PartialDecode (hFile, x0, y0, width, heigth);
		m_copy_err (decoder);

		if (decoder != null && !Environment.HasShutdownStarted) {
		    if (decoder.ReleaseObject () == 0) {
		        decoder.DestroyCodecPartialGif ();
			}
		}
		return temp;
	}

	/// <summary>
	/// Passes -1 for all window values to decode the whole image.
	/// </summary>
	protected override gtBitmap _Load (gtFile hFile) {
		gtCodecPartialGif decoder;
		gtBitmap temp;

		decoder = new gtCodecPartialGif ();

		temp = decoder.PartialDecode (hFile, -1, -1, -1, -1);
		m_copy_err (decoder);

		if (decoder != null && !Environment.HasShutdownStarted) {
		    if (decoder.ReleaseObject () == 0) {
		        decoder.DestroyCodecPartialGif ();
			}
		}
		return temp;
	}

public void DestroyPartialGifDecoder()
{
    System.GC.SuppressFinalize(this);
    Finalize();
}
}
