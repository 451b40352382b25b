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
	
	/// <summary>
	/// m_subImage and m_window hold the requested window while decoding.
	/// </summary>
	gtBitmap m_subImage;
#endregion fields

	public gtCodecPartialGif() {
        bool ___rt_b = false;
try {
        m_subImage = null;
        m_window = null;
___rt_b = true;
} finally { if (!___rt_b) { __dtor (); } }
}

}
