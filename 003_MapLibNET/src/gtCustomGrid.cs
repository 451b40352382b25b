using System;
using System.Runtime.InteropServices;

namespace MapLibNET;

internal partial class gtCustomGrid : gtObject
{
	/// <summary>
	/// Datum index, valid range 1..29; 28 marks a user-defined datum held in m_custom_datum.
	/// </summary>
	private short m_datum_inx = 1;

	private gtCustomDatum m_custom_datum = null;

	private int m_algorithm;

	private double m_false_easting;

	private double m_false_northing;

	private double m_longitude_of_origin;

	private double m_latitude_of_origin;

	private double m_scale_factor;

	private double m_latitude_sp1;

	private double m_latitude_sp2;

	[return: MarshalAs(UnmanagedType.U1)]
	public bool Compare(gtCustomGrid v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		gtCustomDatum other_datum = null;
		bool result = false;
		// Floating-point fields are compared exactly, so a value that went through a degree/radian
		// round trip may no longer match.
		if (v != null && m_algorithm == v.m_algorithm && m_false_easting == v.m_false_easting && m_false_northing == v.m_false_northing && m_longitude_of_origin == v.m_longitude_of_origin && m_latitude_of_origin == v.m_latitude_of_origin && m_scale_factor == v.m_scale_factor && m_latitude_sp1 == v.m_latitude_sp1 && m_latitude_sp2 == v.m_latitude_sp2)
		{
			// Only index 28 consults the custom datum; for any other index the custom datum
			// objects are ignored.
			if (m_datum_inx != 28)
			{
				result = m_datum_inx == v.m_datum_inx;
			}
			else if (m_custom_datum != null)
			{
				// GetCustomDatum adds a reference (and creates a datum on the other grid if it had
				// none), so the release below must follow every call.
				other_datum = v.GetCustomDatum();
				result = m_custom_datum.Compare(other_datum);
				// During shutdown the release is skipped, since the referenced object may already
				// be finalized.
				if (other_datum != null && !Environment.HasShutdownStarted && other_datum.ReleaseObject() == 0)
				{
					other_datum.__dtor();
				}
			}
		}
		return result;
	}

	public short GetDatumInx()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_datum_inx;
	}

	public unsafe void SetDatumInx(short v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		// Out-of-range values leave the current index unchanged and set error 10003.
		if (v >= 1 && v <= 29)
		{
			m_datum_inx = v;
		}
		else
		{
			m_set_err(10003, Module.ERRMSG_UNKNOWN_DATUM);
		}
	}

	public gtCustomDatum GetCustomDatum()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		// Lazily creates an empty datum so callers never get null; each call adds a reference the
		// caller must release.
		if (m_custom_datum == null)
		{
			m_custom_datum = new gtCustomDatum();
		}
		if (m_custom_datum != null)
		{
			m_custom_datum.AddReference();
		}
		return m_custom_datum;
	}

	public void SetCustomDatum(gtCustomDatum v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		// Add the new reference before releasing the old one, so passing the currently held datum
		// does not destroy it.
		if (v != null)
		{
			v.AddReference();
		}
		if (m_custom_datum != null && !Environment.HasShutdownStarted)
		{
			if (m_custom_datum.ReleaseObject() == 0)
			{
				m_custom_datum.__dtor();
			}
			m_custom_datum = null;
		}
		m_custom_datum = v;
		// Setting a custom datum (even null) switches the index to 28, the custom-datum marker.
		m_datum_inx = 28;
	}

	public int GetAlgorithm()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_algorithm;
	}

	public void SetAlgorithm(int v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		m_algorithm = v;
	}

	public double GetFalseEasting()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_false_easting;
	}

	public double GetFalseNorthing()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_false_northing;
	}

	public void SetFalseEasting(double v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		m_false_easting = v;
	}

	public void SetFalseNorthing(double v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		m_false_northing = v;
	}

	public double GetLongitudeOfOriginRads()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_longitude_of_origin;
	}

	public double GetLatitudeOfOriginRads()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_latitude_of_origin;
	}

	public void SetLongitudeOfOriginRads(double v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		m_longitude_of_origin = v;
	}

	public void SetLatitudeOfOriginRads(double v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		m_latitude_of_origin = v;
	}

	public double GetLatitudeSP1Rads()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_latitude_sp1;
	}

	public double GetLatitudeSP2Rads()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_latitude_sp2;
	}

	public void SetLatitudeSP1Rads(double v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		m_latitude_sp1 = v;
	}

	public void SetLatitudeSP2Rads(double v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		m_latitude_sp2 = v;
	}

	public double GetLongitudeOfOriginDecDeg()
	{
		// 57.2957795... is 180/pi; for example 0.5 rad returns about 28.6479 degrees.
		return GetLongitudeOfOriginRads() * 57.29577951308232;
	}

	public double GetLatitudeOfOriginDecDeg()
	{
		return GetLatitudeOfOriginRads() * 57.29577951308232;
	}

	public void SetLongitudeOfOriginDecDeg(double v)
	{
		// 0.0174532925... is pi/180; for example 15 degrees is stored as about 0.261799 rad.
		SetLongitudeOfOriginRads(v * 0.017453292519943295);
	}

	public void SetLatitudeOfOriginDecDeg(double v)
	{
		SetLatitudeOfOriginRads(v * 0.017453292519943295);
	}

	public double GetLatitudeSP1DecDeg()
	{
		return GetLatitudeSP1Rads() * 57.29577951308232;
	}

	public double GetLatitudeSP2DecDeg()
	{
		return GetLatitudeSP2Rads() * 57.29577951308232;
	}

	public void SetLatitudeSP1DecDeg(double v)
	{
		SetLatitudeSP1Rads(v * 0.017453292519943295);
	}

	public void SetLatitudeSP2DecDeg(double v)
	{
		SetLatitudeSP2Rads(v * 0.017453292519943295);
	}

	public double GetScaleFactor()
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		return m_scale_factor;
	}

	public void SetScaleFactor(double v)
	{
		if (m_err_num != 0)
		{
			m_clear_err0();
		}
		m_scale_factor = v;
	}

	public void __dtor()
	{
		GC.SuppressFinalize(this);
		// Runs the finalizer logic now and suppresses it later, so cleanup happens once.
		Finalize();
	}
}
