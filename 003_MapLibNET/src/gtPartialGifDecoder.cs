using System;

namespace MapLibNET
{
	internal class gtPartialGifDecoder : gtImageDecoder
	{
		private static gtCodecInfo ms_codecInfo;
		public gtPartialGifDecoder()
		{

		}
		protected override gtBitmap _Load(gtFile hFile, gtWindow window)
		{
			gtCodecPartialGif pCodec = new gtCodecPartialGif();
			gtBitmap result = pCodec.PartialDecode(hFile, window.GetLeft(), window.GetTop(), window.GetWidth(), window.GetHeight());
			this.m_copy_err(pCodec);
			if ((pCodec != null) && (!Environment.HasShutdownStarted) && (pCodec.ReleaseObject() == 0))
			{
				pCodec.__dtor();
			}
			return result;
		}
		protected override gtBitmap _Load(gtFile hFile)
		{
			gtCodecPartialGif pCodec = new gtCodecPartialGif();
			gtBitmap result = pCodec.Decode(hFile);
			this.m_copy_err(pCodec);
			if ((pCodec != null) && (!Environment.HasShutdownStarted) && (pCodec.ReleaseObject() == 0))
			{
				pCodec.__dtor();
			}
			return result;
		}
		public void __dtor()
		{
			GC.SuppressFinalize(this);
			this.Finalize();
		}
	}
}
