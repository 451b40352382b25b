namespace MapLibNET;

using System;

/// <summary>
/// Work arrays of the GIF LZW decoder: the current data sub-block, the stack the characters of a
/// code are reversed on, and the string table as last character (suffix) and earlier code (prefix)
/// for each of the 4096 codes.
/// </summary>
internal unsafe struct gif_arrays
{
	public fixed byte byte_buff[257];
	public fixed byte stack[4097];
	public fixed byte suffix[4097];
	public fixed ushort prefix[4097];
}
