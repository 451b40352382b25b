namespace MapLibNET;

using System;

/// <summary>
/// Native memory for the image classes: the same allocator as Module's new and delete, so a block
/// from either may be freed by the other.
/// </summary>
internal class mapnative
{
	public static unsafe void* nm_new (uint size) {
		return Module.@new (size);
	}
	public static unsafe void nm_delete (void* p) {
		Module.delete (p);
	}
	public static unsafe void nm_memcpy (void* dest, void* src, int length) {
		Module.gt_memcpy (dest, src, length);
	}
}
