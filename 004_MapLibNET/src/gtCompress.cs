namespace MapLibNET;

using System;


/// <summary>
/// Holds the output file it is given; the file is not released here.
/// </summary>
internal class gtCompress : gtObject
{

	gtFile m_file;
	public gtCompress(gtFile output)
	{
	bool ___rt_b = false;
try {
        m_file = output;
___rt_b = true;
} finally { if (!___rt_b) { om(); } }
}
public void DestroyCompress()
{
    System.GC.SuppressFinalize(this);
    Finalize();
}
}
