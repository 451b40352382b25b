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

	/// <summary>
	/// Deep copy: custom datum and grid are cloned rather than shared, so later edits to the source
	/// don't affect this object.
	/// </summary>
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
		// Reset the cached zone string so it is rebuilt for the copied zone.
		m_zone_str = null;
		m_last_zone_num = -1;
		gtCustomDatum datum_copy;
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
		// Created on demand; each call adds a reference the caller must release.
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
		// Reference added before the old grid is released, so re-setting the same grid keeps it
		// alive.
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
		// 52 is the grid index this class uses for a custom grid.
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
		// Marks the datum as custom, matching the 28 used in gtCustomGrid.
		datumInx = 28;
	}

	/// <summary>
	/// Lambert conformal conic t term: tan(pi/4 - lat/2) divided by ((1 - e sin lat)/(1 + e sin
	/// lat))^(e/2); e is eccentricity, not its square.
	/// </summary>
	private double m_lambert_t(double lat, double e)
	{
		double sin_lat1 = System.Math.Sin(lat);
		double sin_lat2 = System.Math.Sin(lat);
		double factor = System.Math.Pow((1.0 - sin_lat1 * e) / (sin_lat2 * e + 1.0), e * 0.5);
		return System.Math.Tan(System.Math.PI / 4.0 - lat * 0.5) / factor;
	}

	/// <summary>
	/// Meridian arc length from the equator, using a series in e2 up to e^6; the result is in the
	/// units of a.
	/// </summary>
	private double m_transverse_M(double lat, double e2, double a)
	{
		double e4 = e2 * e2;
		double e6 = e4 * e2;
		double sin_4lat = System.Math.Sin(lat * 4.0);
		double sin_6lat = System.Math.Sin(lat * 6.0);
		double e6_term = e6 * 0.0439453125;
		return ((1.0 - e2 * 0.25 - e4 * 0.046875 - e6 * 0.01953125) * lat - System.Math.Sin(lat * 2.0) * (e4 * 0.09375 + e2 * 0.375 + e6_term) + (e4 * 0.05859375 + e6_term) * sin_4lat - e6 * 0.011393229166666666 * sin_6lat) * a;
	}

	/// <summary>
	/// Lambert m term: cos(lat)/sqrt(1 - e2 sin^2 lat).
	/// </summary>
	private double m_lambert_m(double lat, double e2)
	{
		double sin_lat = System.Math.Sin(lat);
		double denom = System.Math.Sqrt(1.0 - sin_lat * sin_lat * e2);
		return System.Math.Cos(lat) / denom;
	}

	/// <summary>
	/// Copies shift, rotation (radians) and scale parameters into the native datum, and
	/// eccentricity squared and semi-major axis into the ellipsoid.
	/// </summary>
	private unsafe void m_from_custom_datum(gtCustomDatum custom_datum, gtEllipsoid* ellipsoid, gtDatum* datum)
	{
		datum[0].m_delta_x = custom_datum.GetDeltaX();
		datum[0].m_delta_y = custom_datum.GetDeltaY();
		datum[0].m_delta_z = custom_datum.GetDeltaZ();
		datum[0].m_rot_x = custom_datum.GetRotXRads();
		datum[0].m_rot_y = custom_datum.GetRotYRads();
		datum[0].m_rot_z = custom_datum.GetRotZRads();
		datum[0].m_scale_factor = custom_datum.GetScaleFactor();
		datum[0].m_transformable = custom_datum.GetTransformable();
		ellipsoid[0].m_e2 = custom_datum.GetE2();
		ellipsoid[0].m_a = custom_datum.GetSemiMajorAxis();
	}

	private unsafe void m_from_custom_grid(gtCustomGrid custom_grid, gtGrid* grid)
	{
		grid[0].m_algorithm = (short)custom_grid.GetAlgorithm();
		grid[0].m_datum_inx = custom_grid.GetDatumInx();
		grid[0].m_false_easting = custom_grid.GetFalseEasting();
		grid[0].m_false_northing = custom_grid.GetFalseNorthing();
		grid[0].m_latitude_sp1 = custom_grid.GetLatitudeSP1Rads();
		grid[0].m_latitude_sp2 = custom_grid.GetLatitudeSP2Rads();
		grid[0].m_latitude_of_origin = custom_grid.GetLatitudeOfOriginRads();
		grid[0].m_longitude_of_origin = custom_grid.GetLongitudeOfOriginRads();
		grid[0].m_scale_factor = custom_grid.GetScaleFactor();
	}

	/// <summary>
	/// 0.308340218... rad is the Ferro-Greenwich longitude offset; Krovak longitudes are counted
	/// from Ferro.
	/// </summary>
	private double m_GreenwichFerro(double lambdaG)
	{
		return lambdaG + 0.3083402183692464;
	}

	private double m_FerroGreenwich(double lambdaF)
	{
		return lambdaF - 0.3083402183692464;
	}

	/// <summary>
	/// base^exponent through exp and log; the base must be positive, otherwise the result is NaN.
	/// </summary>
	private double m_mocni(double zaklad, double exponent)
	{
		double log_product = System.Math.Log(zaklad) * exponent;
		return System.Math.Exp(log_product);
	}

	/// <summary>
	/// Krovak forward projection: latitude and longitude in radians (Greenwich) become grid
	/// northing and easting in metres, both negative, as the trailing negations make them.
	/// </summary>
	private unsafe void m_KrovakFLXY(double dblLat, double dblLon, double* dblNorthing, double* dblEasting)
	{
		double sin_lat = System.Math.Sin(dblLat);
		double u_factor = (1.0 - System.Math.Sin(dblLat) * 0.0816968303) / (sin_lat * 0.0816968303 + 1.0);
		u_factor = m_mocni(u_factor, 0.0408728220115509);
		u_factor = m_mocni(System.Math.Tan(dblLat * 0.5 + System.Math.PI / 4.0), 1.000597498372) * u_factor * 1.003419164;
		// Conformal latitude on the Gaussian sphere, computed from the ellipsoid latitude.
		double u = (System.Math.Atan(u_factor) - System.Math.PI / 4.0) * 2.0;
		double v_lon = m_GreenwichFerro(dblLon) * 1.000597498372;
		double sin_u = System.Math.Sin(u);
		double cos_alpha = System.Math.Cos(1.042168563804743);
		double cos_u = System.Math.Cos(u);
		double delta_v = 0.7422081354324841 - v_lon;
		double cos_delta_v = System.Math.Cos(delta_v);
		// Rotation into the oblique cone aspect, giving the cartographic latitude s.
		double sin_s = System.Math.Sin(1.042168563804743) * sin_u + cos_delta_v * cos_u * cos_alpha;
		double cos2_s = 1.0 - sin_s * sin_s;
		double cos_s = System.Math.Sqrt(cos2_s);
		double s = System.Math.Atan(sin_s / cos_s);
		double sin_delta_v = System.Math.Sin(delta_v);
		double cos_s2 = System.Math.Sqrt(cos2_s);
		double sin_d = System.Math.Cos(u) * (sin_delta_v / cos_s2);
		double cos_d = System.Math.Sqrt(1.0 - sin_d * sin_d);
		double d = System.Math.Atan(sin_d / cos_d);
		double cone_n = System.Math.Sin(1.3700834628155487);
		double eps = cone_n * d;
		// Radius on the cone: rho0 * (tan(s0/2 + pi/4) / tan(s/2 + pi/4))^n.
		double rho = m_mocni(System.Math.Tan(1.4704398948052226), cone_n) * 1298039.0046;
		rho /= m_mocni(System.Math.Tan(s * 0.5 + System.Math.PI / 4.0), cone_n);
		dblNorthing[0] = -(System.Math.Cos(eps) * rho);
		dblEasting[0] = -(System.Math.Sin(eps) * rho);
	}

	/// <summary>
	/// Inverse Krovak: northing and easting are negated first to undo the sign convention of the
	/// forward projection.
	/// </summary>
	private unsafe void m_KrovakXYFL(double dblNorthing, double dblEasting, double* dblLat, double* dblLon)
	{
		dblNorthing = -dblNorthing;
		dblEasting = -dblEasting;
		double rho = System.Math.Sqrt(dblNorthing * dblNorthing + dblEasting * dblEasting);
		// Atan of the ratio, not Atan2, so the quadrant comes from the negated coordinates, which
		// are positive across the grid area.
		double eps = System.Math.Atan(dblEasting / dblNorthing);
		double tan_term = m_mocni(1298039.0046 / rho, 1.0204865693310534) * System.Math.Tan(1.4704398948052226);
		double s = System.Math.Atan(tan_term) * 2.0 - System.Math.PI / 2.0;
		double d = eps / System.Math.Sin(1.3700834628155487);
		double sin_s = System.Math.Sin(s);
		double sin_alpha = System.Math.Sin(0.5286277629901536);
		double cos_s = System.Math.Cos(s);
		double cos_d = System.Math.Cos(d);
		double sin_u = System.Math.Cos(0.5286277629901536) * sin_s - cos_d * cos_s * sin_alpha;
		double tan_u = sin_u / System.Math.Sqrt(1.0 - sin_u * sin_u);
		double u = System.Math.Atan(tan_u);
		double sin_d = System.Math.Sin(d);
		double cos_u = System.Math.Cos(u);
		double sin_dv = System.Math.Cos(s) * (sin_d / cos_u);
		double tan_dv = sin_dv / System.Math.Sqrt(1.0 - sin_dv * sin_dv);
		// Latitude comes from a polynomial in t, the offset of u from about 49.46 degrees scaled
		// by 0.36. The polynomial gives arc seconds, which are scaled to degrees around 49.5 and
		// then converted to radians.
		double t = (u * 57.29577951308232 - 49.45995729166667) * 0.36;
		dblLon[0] = m_FerroGreenwich((0.7422081354324841 - System.Math.Atan(tan_dv)) * 0.9994028584910364);
		double t2 = t * t;
		dblLat[0] = ((t * 10014.16023 - t2 * 2.4130973 + (t * 0.0025186 + 0.0128873) * t * t * t - t2 * t * t * t * 2.5E-06) * 0.0002777777777777778 + 49.5) * 0.017453292519943295;
	}

	public void __dtor()
	{
		GC.SuppressFinalize(this);
		Finalize();
	}
}
