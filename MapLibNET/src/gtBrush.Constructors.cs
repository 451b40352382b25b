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
	bool ctor_completed = false;
try {
    m_blue=0;
    m_green=0;
    m_red=0;
    m_transparent=true;
    m_modified_count=0;
ctor_completed = true;
} finally { if (!ctor_completed) { __dtor(); } }
}

	/// <summary>
	/// Starts transparent even though a colour is given; callers must clear the flag to fill.
	/// </summary>
	public gtBrush(int red, int green, int blue)
	{
	bool ctor_completed = false;
try {
		m_red = red;
		m_green = green;
		m_blue = blue;
		m_transparent = true;
		m_modified_count = 0;
        m_style = 0;
ctor_completed = true;
} finally { if (!ctor_completed) { __dtor(); } }
}

}
