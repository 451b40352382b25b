namespace MapLibNET;

using System;

/// <summary>
/// Drawing fill settings: a colour, a transparency flag and a count of changes that rises on every
/// setter or Copy.
/// </summary>
internal partial class gtBrush : gtObject 
{

	public gtBrush () 
	{
	// The flag is set only after the body runs, so __dtor() is called only when construction throws.
	bool ___rt_b = false;
try {
    m_blue=0;
    m_green=0;
    m_red=0;
    m_transparent=true;
    m_modified_count=0;
___rt_b = true;
} finally { if (!___rt_b) { __dtor(); } }
}

	/// <summary>
	/// Starts transparent even though a colour is given; callers must clear the flag to fill.
	/// </summary>
	public gtBrush(int red, int green, int blue)
	{
	bool ___rt_b = false;
try {
		m_red = red;
		m_green = green;
		m_blue = blue;
		m_transparent = true;
		m_modified_count = 0;
        m_style = 0;
___rt_b = true;
} finally { if (!___rt_b) { __dtor(); } }
}

}
