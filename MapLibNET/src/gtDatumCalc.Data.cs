/*
 * Holds the coordinates and index fields of a datum conversion, plus an optional custom grid and
 * custom datum held by reference count. Setting either custom object also sets gridInx to 52 or
 * datumInx to 28, and each getter creates an empty object on first use and hands back an added
 * reference. CopyData takes another instance's state without sharing its custom objects.
 */
using System;

namespace MapLibNET;

internal partial class gtDatumCalc : gtObject
{
	public double longitude;

	public double latitude;

	public double altitude;

	public double easting;

	public double northing;

	public short datumInx;

	public short gridInx;

	public short zoneNum;

	public short fixed_utm_zone;

	private short m_last_zone_num = -1;

	private gtString m_zone_str = null;

	private gtCustomGrid m_custom_grid = null;

	private gtCustomDatum m_custom_datum = null;

	public void CopyData(gtDatumCalc p_datum_calc)
	{
		altitude = p_datum_calc.altitude;
		datumInx = p_datum_calc.datumInx;
		gridInx = p_datum_calc.gridInx;
		latitude = p_datum_calc.latitude;
		longitude = p_datum_calc.longitude;
		zoneNum = p_datum_calc.zoneNum;
		northing = p_datum_calc.northing;
		easting = p_datum_calc.easting;
		fixed_utm_zone = p_datum_calc.fixed_utm_zone;
		zone_band = p_datum_calc.zone_band;
		// The zone string and last zone number are reset rather than copied, so none of the
		// source's zone text carries over.
		m_zone_str = null;
		m_last_zone_num = -1;
		gtCustomDatum datum_copy;
		// Custom datum and grid are copied with copy constructors, so after the copy the two
		// calculators do not share them; a null source gives null here.
		if (p_datum_calc.m_custom_datum != null)
		{
			datum_copy = new gtCustomDatum(p_datum_calc.m_custom_datum);
		}
		else
		{
			datum_copy = null;
		}
		m_custom_datum = datum_copy;
		gtCustomGrid grid_copy;
		if (p_datum_calc.m_custom_grid != null)
		{
			grid_copy = new gtCustomGrid(p_datum_calc.m_custom_grid);
		}
		else
		{
			grid_copy = null;
		}
		m_custom_grid = grid_copy;
	}

	public gtCustomGrid GetCustomGrid()
	{
		if (m_custom_grid == null)
		{
			m_custom_grid = new gtCustomGrid();
		}
		if (m_custom_grid != null)
		{
			m_custom_grid.AddReference();
		}
		return m_custom_grid;
	}

	public void SetCustomGrid(gtCustomGrid v)
	{
		// As in the datum setter, the new grid is referenced before the old one is released, so
		// setting the same grid twice keeps it alive.
		if (v != null)
		{
			v.AddReference();
		}
		if (m_custom_grid != null && !Environment.HasShutdownStarted)
		{
			if (m_custom_grid.ReleaseObject() == 0)
			{
				m_custom_grid.__dtor();
			}
			m_custom_grid = null;
		}
		m_custom_grid = v;
		gridInx = 52;
	}

	public gtCustomDatum GetCustomDatum()
	{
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
		datumInx = 28;
	}

	private double m_GreenwichFerro(double lambdaG)
	{
		// Adds a fixed offset in the argument's units; m_FerroGreenwich subtracts the same offset,
		// so the two undo each other.
		return lambdaG + 0.3083402183692464;
	}

	private double m_FerroGreenwich(double lambdaF)
	{
		return lambdaF - 0.3083402183692464;
	}

	public void __dtor()
	{
		GC.SuppressFinalize(this);
	}
}
