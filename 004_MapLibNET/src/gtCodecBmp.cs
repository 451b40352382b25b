namespace MapLibNET;

using System;


internal partial class gtCodecBmp : gtObject
{
    /// <summary>
    /// Opens the path for writing, saves, then releases the file; the file is closed only when its
    /// reference count reaches zero.
    /// </summary>
    public static void SaveBmp(gtBitmap image, gtString strPathName) {
		gtFile file = new gtFile();
		
		file.Open(strPathName,InputOutput.omWrite);
		MapLibNET.gtCodecBmp.SaveBmp(image, file);

		if (file != null && !Environment.HasShutdownStarted) {
		    if (file.ReleaseObject () == 0) {
		        file.oz ();
		    }
		}
	}
    public void DestroyCodecBmp()
    {
        System.GC.SuppressFinalize(this);
        Finalize();
    }
}
