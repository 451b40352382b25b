using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
	internal partial class gtPosition : gtObject
	{
		private gtDatumCalc m_pDatumCalc;

		private double m_alt_sea_level;

		private short m_lat_degrees;

		private short m_lat_minutes;

		private double m_lat_seconds;

		private short m_long_degrees;

		private short m_long_minutes;

		private double m_long_seconds;

		private bool m_datum_dirty;

		private bool m_grid_dirty;

		private bool m_fresh;

		private bool m_license_valid;

		private int m_modified_count;

		/// <summary>
		/// Angles are taken in radians; the degrees-minutes-seconds fields are filled from them
		/// right away, so the first read needs no conversion.
		/// </summary>
		public gtPosition(double lat, double lon, double alt_sea_level, double alt_elipsoid, short datum_inx)
		{
			// flag stays false if any step throws, and the finally block then calls om() on the
			// half-built object.
			bool flag = false;
			try
			{
				m_init();
				m_pDatumCalc = new gtDatumCalc();
				m_fresh = false;
				m_license_valid = true;
				gtDatumCalc pDatumCalc = m_pDatumCalc;
				pDatumCalc.datumInx = datum_inx;
				gtDatumCalc pDatumCalc2 = m_pDatumCalc;
				pDatumCalc2.latitude = lat;
				pDatumCalc2.longitude = lon;
				m_alt_sea_level = alt_sea_level;
				pDatumCalc2.altitude = alt_elipsoid;
				m_set_lat_dms();
				m_set_long_dms();
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					om();
				}
			}
		}

		public gtPosition(gtString lat, gtString lon, gtString hemi_lat, gtString hemi_lon, gtString alt_sea_level, gtString alt_elipsoid, short datum_inx)
		{
			bool flag = false;
			try
			{
				m_init();
				m_pDatumCalc = new gtDatumCalc();
				m_fresh = false;
				m_license_valid = true;
				gtDatumCalc pDatumCalc = m_pDatumCalc;
				pDatumCalc.datumInx = datum_inx;
				gtNmeaSentence.ParseDDMM(lon, ref m_long_degrees, ref m_long_minutes, ref m_long_seconds);
				// Fields from ParseDDMM are summed as degrees and converted to radians; 51°30'36"
				// gives 51.51° and about 0.8990 rad.
				m_pDatumCalc.longitude = (m_long_minutes / 60.0 + (double)m_long_degrees + m_long_seconds / 3600.0) / 180.0 * 3.1415926535897931;
				// Only 'W' negates; a null or other hemisphere string leaves the longitude
				// east-positive.
				if (hemi_lon != null && hemi_lon.GetChar(0) == 'W')
				{
					m_pDatumCalc.longitude = 0.0 - m_pDatumCalc.longitude;
				}
				gtNmeaSentence.ParseDDMM(lat, ref m_lat_degrees, ref m_lat_minutes, ref m_lat_seconds);
				m_pDatumCalc.latitude = (m_lat_minutes / 60.0 + (double)m_lat_degrees + m_lat_seconds / 3600.0) / 180.0 * 3.1415926535897931;
				if (hemi_lat != null && hemi_lat.GetChar(0) == 'S')
				{
					m_pDatumCalc.latitude = 0.0 - m_pDatumCalc.latitude;
				}
				m_alt_sea_level = 0.0;
				m_pDatumCalc.altitude = 0.0;
				if (alt_sea_level != null)
				{
					m_alt_sea_level = alt_sea_level.ToDouble();
				}
				// With no ellipsoid height the ellipsoid altitude stays 0 even if a sea-level
				// altitude was given.
				if (alt_elipsoid == null)
				{
					flag = true;
					return;
				}
				// The ellipsoid altitude is stored as the ellipsoid figure plus the sea-level
				// altitude.
				m_pDatumCalc.altitude = alt_elipsoid.ToDouble() + m_alt_sea_level;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					om();
				}
			}
		}

		public gtPosition([MarshalAs(UnmanagedType.U1)] bool license_ok)
		{
			bool flag = false;
			try
			{
				m_init();
				m_pDatumCalc = new gtDatumCalc();
				m_license_valid = license_ok;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					om();
				}
			}
		}

		/// <summary>
		/// Dirty flags are copied as they are, so the copy recalculates stale values lazily just
		/// like the source.
		/// </summary>
		public gtPosition Copy()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			// The copy is built as licensed no matter what this object's license state is, and its
			// modified count starts at zero.
			gtPosition copy = new gtPosition(license_ok: true);
			copy.m_pDatumCalc.CopyData(m_pDatumCalc);
			copy.m_alt_sea_level = m_alt_sea_level;
			copy.m_lat_degrees = m_lat_degrees;
			copy.m_lat_minutes = m_lat_minutes;
			copy.m_lat_seconds = m_lat_seconds;
			copy.m_long_degrees = m_long_degrees;
			copy.m_long_minutes = m_long_minutes;
			copy.m_long_seconds = m_long_seconds;
			copy.m_datum_dirty = m_datum_dirty;
			copy.m_grid_dirty = m_grid_dirty;
			copy.m_fresh = m_fresh;
			ExitLock();
			return copy;
		}

		public double GetLatitudeRads()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			// If easting/northing were set last, latitude and longitude are rebuilt from the grid
			// before reading.
			m_recalc_lonlat();
			m_fresh = false;
			double latitude = m_pDatumCalc.latitude;
			ExitLock();
			return latitude;
		}

		public double GetLongitudeRads()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			m_recalc_lonlat();
			m_fresh = false;
			double longitude = m_pDatumCalc.longitude;
			ExitLock();
			return longitude;
		}

		public void SetLongitudeRads(double v)
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			m_fresh = false;
			m_pDatumCalc.longitude = v;
			m_set_long_dms();
			m_grid_dirty = true;
			// Setting an angle makes lat/long the authority: the grid is marked stale and any
			// pending grid-to-datum recalculation is dropped.
			m_datum_dirty = false;
			m_modified_count++;
			ExitLock();
		}

		public double GetLatitudeDecDeg()
		{
			return GetLatitudeRads() * 180.0 / 3.1415926535897931;
		}

		public double GetLongitudeDecDeg()
		{
			return GetLongitudeRads() * 180.0 / 3.1415926535897931;
		}

		public void SetLatitudeDecDeg(double v)
		{
			SetLatitudeRads(v / 180.0 * 3.1415926535897931);
		}

		public void SetLongitudeDecDeg(double v)
		{
			SetLongitudeRads(v / 180.0 * 3.1415926535897931);
		}

		public void SetLongitudeDMS(double degrees, double minutes, double seconds, gtString hemi)
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			m_fresh = false;
			// Degrees, minutes and seconds are summed in radians; the hemisphere sets the sign, so
			// the parts are expected to be non-negative.
			double rads = degrees / 180.0 * 3.1415926535897931 + minutes / 180.0 / 60.0 * 3.1415926535897931 + seconds / 180.0 / 3600.0 * 3.1415926535897931;
			// hemi is read without a null check.
			if (hemi.GetChar(0) == 'W')
			{
				rads = 0.0 - rads;
			}
			m_pDatumCalc.longitude = rads;
			m_set_long_dms();
			m_grid_dirty = true;
			m_datum_dirty = false;
			m_modified_count++;
			ExitLock();
		}

		public short GetDatum()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			m_fresh = false;
			short datumInx = m_pDatumCalc.datumInx;
			ExitLock();
			return datumInx;
		}

		public double GetEasting()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			// The grid is recomputed only when stale, and the flag is cleared only if CalcGrid
			// reported no error, so a failed calculation is retried on the next read.
			if (m_grid_dirty)
			{
				m_pDatumCalc.CalcGrid();
				if (m_copy_err(m_pDatumCalc) == 0)
				{
					m_grid_dirty = false;
				}
			}
			m_fresh = false;
			double easting = m_pDatumCalc.easting;
			ExitLock();
			return easting;
		}

		public double GetNorthing()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			if (m_grid_dirty)
			{
				m_pDatumCalc.CalcGrid();
				if (m_copy_err(m_pDatumCalc) == 0)
				{
					m_grid_dirty = false;
				}
			}
			m_fresh = false;
			double northing = m_pDatumCalc.northing;
			ExitLock();
			return northing;
		}

		public void SetEasting(double v)
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			m_fresh = false;
			m_pDatumCalc.easting = v;
			// A grid write makes the grid the authority; lat/long are rebuilt on their next read.
			m_grid_dirty = false;
			m_datum_dirty = true;
			m_modified_count++;
			ExitLock();
		}

		public void SetNorthing(double v)
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			m_fresh = false;
			m_pDatumCalc.northing = v;
			m_grid_dirty = false;
			m_datum_dirty = true;
			m_modified_count++;
			ExitLock();
		}

		public gtString GetZoneStr()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			// Grid index 0 skips the recalculation and returns the zone string as stored.
			if (m_pDatumCalc.gridInx != 0)
			{
				m_recalc_grid();
				m_fresh = false;
			}
			gtString zoneStr = m_pDatumCalc.GetZoneStr();
			ExitLock();
			return zoneStr;
		}

		public short GetGrid()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			m_fresh = false;
			short gridInx = m_pDatumCalc.gridInx;
			ExitLock();
			return gridInx;
		}

		public int GetModifiedCount()
		{
			// Read without the lock; the count rises once per setter call, not once per actual
			// value change.
			return m_modified_count;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSameGrid(gtPosition pos)
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			if (pos == null)
			{
				ExitLock();
				return false;
			}
			bool result = false;
			short gridInx = m_pDatumCalc.gridInx;
			if (gridInx != 0)
			{
				// Index 52 marks a custom grid, compared by its definition; other grids match on
				// index and zone number.
				if (gridInx == 52 && pos.GetGrid() == 52)
				{
					gtCustomGrid customGrid = pos.GetCustomGrid();
					gtCustomGrid customGrid2 = GetCustomGrid();
					result = customGrid2.Compare(customGrid);
					// Each reference returned by GetCustomGrid/GetZoneStr is released here, and
					// freed once its count reaches zero.
					if (customGrid != null && !Environment.HasShutdownStarted && customGrid.ReleaseObject() == 0)
					{
						customGrid.op();
					}
					if (customGrid2 != null && !Environment.HasShutdownStarted && customGrid2.ReleaseObject() == 0)
					{
						customGrid2.op();
					}
				}
				else if (m_pDatumCalc.gridInx == pos.GetGrid())
				{
					gtString zoneStr = pos.GetZoneStr();
					// A zone string that is missing counts as zone 0.
					int num = zoneStr?.ToInt() ?? 0;
					if (m_pDatumCalc.zoneNum == num)
					{
						result = true;
					}
					if (zoneStr != null && !Environment.HasShutdownStarted && zoneStr.ReleaseObject() == 0)
					{
						zoneStr.ow();
					}
				}
			}
			ExitLock();
			return result;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSameDatum(gtPosition pos)
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			if (pos == null)
			{
				ExitLock();
				return false;
			}
			bool result;
			// Index 28 marks a custom datum; both definitions are read under their owners' locks
			// before comparing.
			if (m_pDatumCalc.datumInx == 28 && pos.GetDatum() == 28)
			{
				pos.EnterLock();
				gtCustomDatum customDatum = pos.m_pDatumCalc.GetCustomDatum();
				pos.ExitLock();
				EnterLock();
				gtCustomDatum customDatum2 = m_pDatumCalc.GetCustomDatum();
				ExitLock();
				result = customDatum2.Compare(customDatum);
				if (customDatum != null && !Environment.HasShutdownStarted && customDatum.ReleaseObject() == 0)
				{
					customDatum.oo();
				}
				if (customDatum2 != null && !Environment.HasShutdownStarted && customDatum2.ReleaseObject() == 0)
				{
					customDatum2.oo();
				}
			}
			else
			{
				result = m_pDatumCalc.datumInx == pos.GetDatum();
			}
			ExitLock();
			return result;
		}

		public void MakeSameGrid(gtPosition pos)
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			// A source with no grid (index 0) leaves this position unchanged.
			if (pos == null || pos.GetGrid() == 0)
			{
				ExitLock();
				return;
			}
			if (pos.GetGrid() == 52)
			{
				pos.EnterLock();
				gtCustomGrid customGrid = pos.m_pDatumCalc.GetCustomGrid();
				pos.ExitLock();
				SetCustomGrid(customGrid);
				if (customGrid != null && !Environment.HasShutdownStarted && customGrid.ReleaseObject() == 0)
				{
					customGrid.op();
				}
			}
			else
			{
				gtString zoneStr = pos.GetZoneStr();
				// The grid is set before the zone so the zone string is applied to the new grid.
				SetGrid(pos.GetGrid());
				SetZoneStr(zoneStr);
				if (zoneStr != null && !Environment.HasShutdownStarted && zoneStr.ReleaseObject() == 0)
				{
					zoneStr.ow();
				}
			}
			ExitLock();
		}

		public void MakeSameDatum(gtPosition pos)
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			if (pos == null)
			{
				ExitLock();
				return;
			}
			if (pos.GetDatum() == 28)
			{
				pos.EnterLock();
				gtCustomDatum customDatum = pos.m_pDatumCalc.GetCustomDatum();
				pos.ExitLock();
				SetCustomDatum(customDatum);
				if (customDatum != null && !Environment.HasShutdownStarted && customDatum.ReleaseObject() == 0)
				{
					customDatum.oo();
				}
			}
			else
			{
				SetDatum(pos.GetDatum());
			}
			ExitLock();
		}

		public gtCustomGrid GetCustomGrid()
		{
			EnterLock();
			gtCustomGrid customGrid = m_pDatumCalc.GetCustomGrid();
			ExitLock();
			return customGrid;
		}

		public gtCustomDatum GetCustomDatum()
		{
			EnterLock();
			gtCustomDatum customDatum = m_pDatumCalc.GetCustomDatum();
			ExitLock();
			return customDatum;
		}

		private void m_init()
		{
			m_alt_sea_level = 0.0;
			m_datum_dirty = false;
			m_grid_dirty = false;
			m_fresh = true;
			m_long_degrees = 0;
			m_long_minutes = 0;
			m_lat_minutes = 0;
			m_lat_degrees = 0;
			m_long_seconds = 0.0;
			m_lat_seconds = 0.0;
			m_license_valid = false;
			m_modified_count = 0;
		}

		/// <summary>
		/// The fields are left dirty when CalcLongLat fails, so callers read the last stored values
		/// and it retries next time.
		/// </summary>
		private void m_recalc_lonlat()
		{
			if (m_datum_dirty)
			{
				m_pDatumCalc.CalcLongLat();
				if (m_copy_err(m_pDatumCalc) == 0)
				{
					m_set_lat_dms();
					m_set_long_dms();
					m_datum_dirty = false;
				}
			}
		}

		private void m_recalc_grid()
		{
			if (m_grid_dirty)
			{
				m_pDatumCalc.CalcGrid();
				if (m_copy_err(m_pDatumCalc) == 0)
				{
					m_grid_dirty = false;
				}
			}
		}

		private void m_set_long_dms()
		{
			gtDatumCalc pDatumCalc = m_pDatumCalc;
			double longitude = pDatumCalc.longitude;
			// The longitude is wrapped into [-π, π] and written back; 7 rad becomes about 0.7168
			// rad.
			if (longitude > 3.1415926535897931 || longitude < -3.1415926535897931)
			{
				longitude -= (double)(int)(longitude / 6.2831853071795862) * 2.0 * 3.1415926535897931;
			}
			if (longitude > 3.1415926535897931)
			{
				longitude -= 6.2831853071795862;
			}
			else if (longitude < -3.1415926535897931)
			{
				longitude += 6.2831853071795862;
			}
			pDatumCalc.longitude = longitude;
			double degrees = m_pDatumCalc.longitude * 180.0 / 3.1415926535897931;
			if (degrees < 0.0)
			{
				degrees = 0.0 - degrees;
			}
			short wholeDegrees = (m_long_degrees = (short)(int)degrees);
			double wholeDegreesValue = wholeDegrees;
			short wholeMinutes = (m_long_minutes = (short)((degrees - wholeDegreesValue) * 60.0));
			// Seconds are rounded to the nearest millisecond; a carry to 60 s rolls into minutes
			// and 60 min into degrees.
			double seconds = (int)((degrees * 3600.0 - wholeDegreesValue * 3600.0 - (double)wholeMinutes * 60.0) * 1000.0 + 0.5) / 1000.0;
			m_long_seconds = seconds;
			if (seconds >= 60.0)
			{
				m_long_seconds = seconds - 60.0;
				m_long_minutes = (short)(wholeMinutes + 1);
			}
			short minutes;
			if ((minutes = m_long_minutes) >= 60)
			{
				m_long_minutes = (short)(minutes - 60);
				m_long_degrees = (short)(wholeDegrees + 1);
			}
		}

		private void m_set_lat_dms()
		{
			// Latitude is not wrapped; only its magnitude is split into DMS, and the sign lives in
			// the radian value.
			double degrees = m_pDatumCalc.latitude * 180.0 / 3.1415926535897931;
			if (degrees < 0.0)
			{
				degrees = 0.0 - degrees;
			}
			short wholeDegrees = (m_lat_degrees = (short)(int)degrees);
			double wholeDegreesValue = wholeDegrees;
			short wholeMinutes = (m_lat_minutes = (short)((degrees - wholeDegreesValue) * 60.0));
			double seconds = (int)((degrees * 3600.0 - wholeDegreesValue * 3600.0 - (double)wholeMinutes * 60.0) * 1000.0 + 0.5) / 1000.0;
			m_lat_seconds = seconds;
			if (seconds >= 60.0)
			{
				m_lat_seconds = seconds - 60.0;
				m_lat_minutes = (short)(wholeMinutes + 1);
			}
			short minutes;
			if ((minutes = m_lat_minutes) >= 60)
			{
				m_lat_minutes = (short)(minutes - 60);
				m_lat_degrees = (short)(wholeDegrees + 1);
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		private bool m_check_license()
		{
			if (!m_license_valid)
			{
				gtLicense license = new gtLicense();
				// The license is checked only while invalid; once valid the result is cached and
				// never re-checked.
				bool flag = (m_license_valid = (byte)(license.LicenseKey(null) ? 1 : 0) != 0);
				if (!flag)
				{
					m_copy_err(license);
				}
				if (license != null && !Environment.HasShutdownStarted && license.ReleaseObject() == 0)
				{
					license.qq();
				}
			}
			return m_license_valid;
		}

		private double m_trig_to_bearing(double v)
		{
			// Turns a math angle (counterclockwise from east, radians) into a compass bearing in
			// degrees; π/2 gives 0 and 0 gives 90.
			v = 1.5707963267948966 - v;
			if (v < 0.0)
			{
				v += 6.2831853071795862;
			}
			return v * 180.0 / 3.1415926535897931;
		}

		private double m_bearing_to_trig(double v)
		{
			// This is the inverse of m_trig_to_bearing, but the result is not wrapped and can be
			// negative.
			return 1.5707963267948966 - v * 3.1415926535897931 / 180.0;
		}

		private double m_mod_pi(double a)
		{
			// The whole turns are removed first, then one more step puts the angle in [-π, π].
			if (a > 3.1415926535897931 || a < -3.1415926535897931)
			{
				a -= (double)(int)(a / 6.2831853071795862) * 2.0 * 3.1415926535897931;
			}
			if (a > 3.1415926535897931)
			{
				a -= 6.2831853071795862;
			}
			else if (a < -3.1415926535897931)
			{
				a += 6.2831853071795862;
			}
			return a;
		}

		public void os()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
