/*
 * Holds the parameters of a user-defined grid projection: a datum index or a reference-counted
 * custom datum, an algorithm code, false easting and northing, origin, scale factor and two
 * standard parallels, with angles kept in radians. Each accessor first clears any error left by an
 * earlier call, so the error state only describes the most recent call. Assigning a custom datum
 * also sets the datum index to 28, so a later SetDatumInx call overrides it.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET;

internal partial class gtCustomGrid : gtObject
{
	/// <summary>
	/// Defaults to 1, the low end of the range SetDatumInx accepts.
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
		// Only 1 to 29 is accepted; for example 30 leaves the index unchanged and records error
		// 10003 instead.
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
		// Creates an empty datum on first request; the returned object carries an added reference
		// for the caller.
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
		// The new datum gains its reference before the old one is released, so passing the current
		// datum again cannot drop its count to zero and destroy it.
		if (v != null)
		{
			v.AddReference();
		}
		// During process shutdown the old datum is not released, only replaced.
		if (m_custom_datum != null && !Environment.HasShutdownStarted)
		{
			if (m_custom_datum.ReleaseObject() == 0)
			{
				m_custom_datum.__dtor();
			}
			m_custom_datum = null;
		}
		m_custom_datum = v;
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
		// No check is made, so any int is stored.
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

	public void SetLongitudeOfOriginDecDeg(double v)
	{
		// For example 15 degrees is stored as about 0.261799 rad.
		SetLongitudeOfOriginRads(v * Module.DEGS_TO_RADS);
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
	}
}
