namespace MapLibNET;

using System;


/// <summary>
/// Drawing fill settings: a colour, a transparency flag and a count of changes that rises on every
/// setter or Copy.
/// </summary>
internal class gtBrush : gtObject 
{


	private int m_red;
	private int m_green;
	private int m_blue;

	private bool m_transparent;
	private int m_modified_count;

	private int m_style;

	public gtBrush () 
	{
	// The flag is set only after the body runs, so om() is called only when construction throws.
	bool ___rt_b = false;
try {
    m_blue=0;
    m_green=0;
    m_red=0;
    m_transparent=true;
    m_modified_count=0;
___rt_b = true;
} finally { if (!___rt_b) { om(); } }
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
} finally { if (!___rt_b) { om(); } }
}

	public int GetRed()
	{
		return m_red;
	}
	public int GetGreen()
	{
		return m_green;
	}
	public int GetBlue()
	{
		return m_blue;
	}
	public void SetRed(int v)
	{
		m_modified_count++;
		m_red = v;
	}
	public void SetGreen(int v)
	{
		m_modified_count++;
		m_green = v;
	}
	public void SetBlue(int v)
	{
		m_modified_count++;
		m_blue = v;
	}

	public bool GetTransparent()
	{
		return m_transparent;
	}
	public void SetTransparent(bool v)
	{
		m_modified_count++;
		m_transparent = v;
	}
	/// <summary>
	/// Copies colour and transparency only; m_style keeps its own value and the change count is
	/// bumped, not copied.
	/// </summary>
	public void Copy(gtBrush src)
	{
		m_modified_count++;
		m_red = src.m_red;
		m_green = src.m_green;
		m_blue = src.m_blue;
		m_transparent = src.m_transparent;
	}
    /// <summary>
    /// Rises by one per setter call even if the value is unchanged, so it can be compared to spot
    /// edits.
    /// </summary>
    public int GetModifiedCount() { return m_modified_count; }
    public int GetStyle() { return m_style; }

public void DestroyBrush()
{
    System.GC.SuppressFinalize(this);
    Finalize();
}

}
