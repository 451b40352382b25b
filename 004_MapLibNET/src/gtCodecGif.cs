namespace MapLibNET;

using System;


/// <summary>
/// Holds LZW and interlace state for decoding GIF data.
/// </summary>
internal class gtCodecGif : gtObject
{
	short m_curr_size;
	short m_clear;
	short m_ending;
	short m_newcodes;
	short m_top_slot;
	short m_slot;
	int m_interlaced;
	int m_iypos;
	int m_istep;
	int m_iheight;
	int m_ipass;
	
	short m_navail_bytes;
	short m_nbits_left;
	byte m_b1;
	gif_arrays m_arrays;
	int m_bytes_inx;
	public gtCodecGif () { }
public void DestroyCodecGif()
{
    System.GC.SuppressFinalize(this);
    Finalize();
}
}
