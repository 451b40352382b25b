/*
 * Starts a pen with red, green and blue at zero, width 1, style 0 and a modified count of zero.
 */
namespace MapLibNET;

using System;

internal partial class gtPen : gtObject 
{
	public gtPen () {
		bool ctor_completed = false;
try {
	    m_blue=0;
	    m_green=0;
	    m_red=0;
	    m_width=1;
	    m_modified_count=0;
        m_style = 0;
ctor_completed = true;
} finally { if (!ctor_completed) { __dtor(); } }
}
}
