/*
 * Builds a compressor that writes its output to the given file, held in m_file.
 */
namespace MapLibNET;

using System;


internal partial class gtCompress : gtObject
{

	public gtCompress(gtFile output)
	{
	bool ctor_completed = false;
try {
        m_file = output;
ctor_completed = true;
} finally { if (!ctor_completed) { __dtor(); } }
}
}
