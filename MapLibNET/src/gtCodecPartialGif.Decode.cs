/*
 * Whole-image decode for the partial GIF codec, which passes -1 for every window value. The
 * constructor starts the sub-image and window empty.
 */
namespace MapLibNET;

using System;


internal partial class gtCodecPartialGif : gtObject
{
	public gtBitmap Decode (gtFile hFile) {
		return PartialDecode (hFile, -1, -1, -1, -1);
	}

#region fields
	
	gtBitmap m_subImage;
#endregion fields

	public gtCodecPartialGif() {
        bool ctor_completed = false;
try {
        m_subImage = null;
        m_window = null;
ctor_completed = true;
} finally { if (!ctor_completed) { __dtor (); } }
}

}
