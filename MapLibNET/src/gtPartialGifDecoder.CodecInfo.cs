/*
 * Declares the codec-info slot that GetCodecInfo passes by reference to gtCodecInfo.Shared.
 */
using System;

namespace MapLibNET
{
	internal partial class gtPartialGifDecoder : gtImageDecoder
	{
		private static gtCodecInfo ms_codecInfo;
		public gtPartialGifDecoder()
		{

		}
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
