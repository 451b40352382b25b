namespace MapLibNET;

using System;


/// <summary>
/// Holds the output file it is given; the file is not released here.
/// </summary>
internal partial class gtCompress : gtObject
{

	public gtCompress(gtFile output)
	{
	bool ___rt_b = false;
try {
        m_file = output;
___rt_b = true;
} finally { if (!___rt_b) { __dtor(); } }
}
}
