namespace MapLibNET;

using System;


internal partial class gtCodecPartialGif : gtObject
{
	/// <summary>
	/// All four values -1 ask for the whole image.
	/// </summary>
	public gtBitmap Decode (gtFile hFile) {
		return PartialDecode (hFile, -1, -1, -1, -1);
	}

#region fields
	short m_curr_size;
	short m_clear;
	short m_ending;
	short m_newcodes;
	short m_top_slot;
	short m_slot;
	int m_interlaced;
	int m_iypos;
	int m_istep;
	int m_iheight;
	int m_ipass;
	
	short m_navail_bytes;
	short m_nbits_left;
	byte m_b1;
	gif_arrays m_arrays;
	int m_bytes_inx;
	
	/// <summary>
	/// m_subImage and m_window hold the requested window while decoding.
	/// </summary>
	gtBitmap m_subImage;
	int m_dstLine;
	int m_srcLine;
	gtWindow m_window;
#endregion fields

	public gtCodecPartialGif() {
        bool ___rt_b = false;
try {
        m_subImage = null;
        m_window = null;
___rt_b = true;
} finally { if (!___rt_b) { om (); } }
}

	/// <summary>
	/// Creates a one-off decoder and releases it after use; the decoded bitmap is returned to the
	/// caller.
	/// </summary>
	public static gtBitmap PartialDecodeGif (gtFile hfile, int x0, int y0,
			int width, int heigth) {
		gtBitmap temp;
		gtCodecPartialGif decoder;

		decoder = new gtCodecPartialGif ();

		temp = decoder.PartialDecode (hfile, x0, y0, width, heigth);

		if (decoder != null && !Environment.HasShutdownStarted) {
		    if (decoder.ReleaseObject () == 0) {
		        System.GC.SuppressFinalize(decoder);
		        decoder.Finalize();
		    }
		}

		return temp;
	}
public void DestroyCodecPartialGif()
{
    System.GC.SuppressFinalize(this);
    Finalize();
}
}
