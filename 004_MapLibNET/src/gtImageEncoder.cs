namespace MapLibNET;

using System;


/// <summary>
/// Base for writers that save a bitmap to an open file through _Save.
/// </summary>
internal abstract class gtImageEncoder : gtObject {
        public abstract gtCodecInfo GetCodecInfo ();
        protected abstract void _Save (gtFile hFile,
                                gtBitmap image);
    public void DestroyImageEncoder()
    {
        System.GC.SuppressFinalize(this);
        Finalize();
    }
}
