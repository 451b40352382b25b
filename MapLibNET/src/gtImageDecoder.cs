namespace MapLibNET;

using System;


internal abstract partial class gtImageDecoder : gtObject {
        /// <summary>
        /// Codec description for this decoder.
        /// </summary>
        public abstract gtCodecInfo GetCodecInfo ();

	/// <summary>
	/// Size, depth and palette read from the head of the file, or null when this decoder cannot
	/// read it; the file is left where it was.
	/// </summary>
	public gtImageInfo GetImageInfo (gtFile hFile)
	{
		if (m_err_num != 0) {
			m_clear_err0();
		}
		return _GetImageInfo (hFile);
	}
	public gtBitmap Load (gtFile hFile)
	{
		if (m_err_num != 0) {
			m_clear_err0();
		}
		return _Load (hFile);
	}
	public gtBitmap Load (gtFile hFile, gtWindow window)
	{
		if (m_err_num != 0) {
			m_clear_err0();
		}
		return _Load (hFile, window);
	}
	public bool CanLoad (gtFile hFile)
	{
		return _CanLoad (hFile);
	}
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
		        info.__dtor ();
		    }
		}
		
        return b;
	}
}
