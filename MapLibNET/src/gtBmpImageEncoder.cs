/*
 * Writes a bitmap to a file in BMP form through the codec's static writer, and reports a shared
 * codec info whose only set capability is saving.
 */
namespace MapLibNET;

using System;

internal partial class gtBmpImageEncoder : gtImageEncoder
{
    private static gtCodecInfo ms_codecInfo = null;

	/// <summary>
	/// Delegates to the static bitmap writer.
	/// </summary>
	protected override void _Save(gtFile hFile, gtBitmap image) {
		gtCodecBmp.SaveBmp(image, hFile);
	}
	public override gtCodecInfo GetCodecInfo () {
		return gtCodecInfo.Shared (ref ms_codecInfo, "BMP", "Windows Bitmap", "*.bmp", "image/bmp", false, true, false);
	}
public void DestroyBmpImageEncoder()
{
    System.GC.SuppressFinalize(this);
}
}
