using System;

namespace MapLibNET
{
	internal partial class gtCodecPartialGif : gtObject
	{
		private short m_curr_size;
		private short m_clear;
		private short m_ending;
		private short m_newcodes;
		private short m_top_slot;
		private short m_slot;
		private int m_interlaced;
		private int m_iypos;
		private int m_istep;
		private int m_iheight;
		private int m_ipass;
		private short m_navail_bytes;
		private short m_nbits_left;
		private byte m_b1;
		private gif_arrays m_arrays;
		private int m_bytes_inx;
		private gtBitmap m_subImage;
		private int m_dstLine;
		private int m_srcLine;
		private gtWindow m_window;
		public gtBitmap Decode(gtFile hFile)
		{
			return this.PartialDecode(hFile, -1, -1, -1, -1);
		}
		public static gtBitmap PartialDecodeGif(gtFile hfile, int x0, int y0, int width, int heigth)
		{
			gtCodecPartialGif pCodec = new gtCodecPartialGif();
			gtBitmap result = pCodec.PartialDecode(hfile, x0, y0, width, heigth);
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
