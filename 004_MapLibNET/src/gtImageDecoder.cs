namespace MapLibNET;

using System;


internal abstract partial class gtImageDecoder : gtObject {
        /// <summary>
        /// Codec description for this decoder.
        /// </summary>
        public abstract gtCodecInfo GetCodecInfo ();
        protected abstract gtBitmap _Load (gtFile hFile);
        protected abstract gtImageInfo _GetImageInfo (gtFile hFile);
	protected virtual gtBitmap _Load (gtFile hFile,
				gtWindow window)
    {
        return null;
    }

	/// <summary>
	/// Clears any earlier error first so a stale error does not decide the result; the header info
	/// is only read and then released.
	/// </summary>
	protected virtual bool _CanLoad (gtFile hFile)
	{
		if (m_err_num != 0) {
			m_clear_err0();
		}
		
		gtImageInfo info = GetImageInfo(hFile);

		bool b = (info != null);
		if (info != null && !Environment.HasShutdownStarted) {
		    // Destroyed only when the last reference is dropped; skipped during shutdown.
		    if (info.ReleaseObject () == 0) {
		        info.DestroyImageInfo ();
		    }
		}
		
        return b;
	}
    public void DestroyImageDecoder()
    {
        System.GC.SuppressFinalize(this);
        Finalize();
    }
}
