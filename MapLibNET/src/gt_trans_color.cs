namespace MapLibNET;

using System;

/// <summary>
/// The colour a bitmap shows as transparent; transparent is false while none is set.
/// </summary>
internal struct gt_trans_color
{
	public byte red;
	public byte green;
	public byte blue;
	public bool transparent;
}
