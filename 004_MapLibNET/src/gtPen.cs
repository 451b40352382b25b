namespace MapLibNET;

using System;


/// <summary>
/// Line drawing settings; width starts at 1 and each change bumps a count.
/// </summary>
internal class gtPen : gtObject 
{
	private short m_red;
	private short m_green;
	private short m_blue;
	private short m_width;
	private int m_modified_count;
	private int m_style;
	public gtPen () {
		bool ___rt_b = false;
try {
	    m_blue=0;
	    m_green=0;
	    m_red=0;
	    m_width=1;
	    m_modified_count=0;
        m_style = 0;
___rt_b = true;
} finally { if (!___rt_b) { om (); } }
}
	public short GetRed () {
		return m_red;
	}
	public short GetGreen () {
		return m_green;
	}
	public short GetBlue () {
		return m_blue;
	}
	public short GetWidth () {
		return m_width;
	}
	public void SetRed (short v) {
		m_modified_count++;
		m_red = v;
	}
	public void SetGreen (short v) {
		m_modified_count++;
		m_green = v;
	}
	public void SetBlue (short v) {
		m_modified_count++;
		m_blue = v;
	}
	/// <summary>
	/// Stores the absolute value; -32768 stays negative since its negation overflows a short.
	/// </summary>
	public void SetWidth (short v) {
		m_modified_count++;
		m_width = ((v < 0)?  (short) -v: (short) v);
	}
	public int GetStyle () {
		return m_style;
	}
	/// <summary>
	/// Copies colour and width but not style.
	/// </summary>
	public void Copy (gtPen src) {
		m_modified_count++;
		m_red = src.m_red;
		m_green = src.m_green;
		m_blue = src.m_blue;
		m_width = src.m_width;
	}
	public int GetModifiedCount () {
		return m_modified_count;
	}
public void DestroyPen()
{
    System.GC.SuppressFinalize(this);
    Finalize();
}
}
