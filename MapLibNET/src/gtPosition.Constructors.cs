/*
 * Builds a geographic position whose latitude and longitude are held in a gtDatumCalc in radians.
 * A position comes from numeric values, from NMEA-style degree-minute strings, or empty with only
 * a license flag. GetEasting and GetNorthing take the object lock and clear any earlier error.
 * They recompute grid coordinates only while m_grid_dirty is set. Helpers wrap angles into minus
 * pi to pi and split longitude into degrees, minutes and seconds.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
	internal partial class gtPosition : gtObject
	{

		public gtPosition(double lat, double lon, double alt_sea_level, double alt_elipsoid, short datum_inx)
		{
			// ctor_completed stays false if any step throws, and the finally block then calls __dtor() on the
			// half-built object.
			bool ctor_completed = false;
			try
			{
				m_init();
				m_pDatumCalc = new gtDatumCalc();
				m_fresh = false;
				m_license_valid = true;
				m_pDatumCalc.datumInx = datum_inx;
				m_pDatumCalc.latitude = lat;
				m_pDatumCalc.longitude = lon;
				m_alt_sea_level = alt_sea_level;
				m_pDatumCalc.altitude = alt_elipsoid;
				// Fills the degree-minute-second fields from the radian values just stored. The
				// longitude helper also wraps the longitude into minus pi to pi.
				m_set_lat_dms();
				m_set_long_dms();
				ctor_completed = true;
			}
			finally
			{
				if (!ctor_completed)
				{
					__dtor();
				}
			}
		}

		public gtPosition(gtString lat, gtString lon, gtString hemi_lat, gtString hemi_lon, gtString alt_sea_level, gtString alt_elipsoid, short datum_inx)
		{
			bool ctor_completed = false;
			try
			{
				m_init();
				m_pDatumCalc = new gtDatumCalc();
				m_fresh = false;
				m_license_valid = true;
				m_pDatumCalc.datumInx = datum_inx;
				gtNmeaSentence.ParseDDMM(lon, ref m_long_degrees, ref m_long_minutes, ref m_long_seconds);
				// Degrees plus minutes/60 plus seconds/3600, then converted to radians. For
				// example, 12°30'0" gives 12.5°, which is about 0.2182 rad.
				m_pDatumCalc.longitude = (m_long_minutes / 60.0 + (double)m_long_degrees + m_long_seconds / 3600.0) / 180.0 * Math.PI;
				// Only the first character of a hemisphere string is checked. A null hemisphere
				// leaves the value positive.
				if (hemi_lon != null && hemi_lon.GetChar(0) == 'W')
				{
					m_pDatumCalc.longitude = 0.0 - m_pDatumCalc.longitude;
				}
				gtNmeaSentence.ParseDDMM(lat, ref m_lat_degrees, ref m_lat_minutes, ref m_lat_seconds);
				m_pDatumCalc.latitude = (m_lat_minutes / 60.0 + (double)m_lat_degrees + m_lat_seconds / 3600.0) / 180.0 * Math.PI;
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
				// With no ellipsoid string, altitude stays 0 even when a sea-level altitude was
				// parsed. ctor_completed is set before returning so the finally block skips
				// __dtor.
				if (alt_elipsoid == null)
				{
					ctor_completed = true;
					return;
				}
				// The stored altitude is the ellipsoid value plus the sea-level altitude, so 30
				// and 100 give 130.
				m_pDatumCalc.altitude = alt_elipsoid.ToDouble() + m_alt_sea_level;
				ctor_completed = true;
			}
			finally
			{
				if (!ctor_completed)
				{
					__dtor();
				}
			}
		}

		public gtPosition([MarshalAs(UnmanagedType.U1)] bool license_ok)
		{
			bool ctor_completed = false;
			try
			{
				m_init();
				m_pDatumCalc = new gtDatumCalc();
				m_license_valid = license_ok;
				ctor_completed = true;
			}
			finally
			{
				if (!ctor_completed)
				{
					__dtor();
				}
			}
		}

		/// <summary>
		/// This function gets the Easting.
		/// </summary>
		/// <returns>Returns the <em>Easting</em>.</returns>
		/*! \fn double GetEasting( );
		    \brief This function gets the Easting.
		    \return Returns the <em>Easting</em>.
		*/ 
		public double GetEasting()
		{
			EnterLock();
			if (m_err_num != 0)
			{
				m_clear_err0();
			}
			if (m_grid_dirty)
			{
				m_pDatumCalc.CalcGrid();
				// The dirty flag is cleared only when m_copy_err reports 0. After an error it
				// stays set, so the next call recalculates.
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

		/// <summary>
		/// This function gets the Northing.
		/// </summary>
		/// <returns>Returns the <em>Northing</em>.</returns>
		/*! \fn double GetNorthing( );
		    \brief This function gets the Northing.
		    \return Returns the <em>Northing</em>.
		*/ 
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

		private void m_recalc_grid()
		{
			// Same lazy recalculation as in GetEasting and GetNorthing, without taking the lock or
			// clearing errors.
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
			double longitude = m_pDatumCalc.longitude;
			if (longitude > Math.PI || longitude < -Math.PI)
			{
				// Truncation toward zero keeps the sign. A value of 7 rad loses one 2π and becomes
				// about 0.717, while 4 rad is unchanged here. The branches below then bring 4 to
				// about -2.283.
				longitude -= (int)(longitude / Module.TWO_PI) * Module.TWO_PI;
			}
			if (longitude > Math.PI)
			{
				longitude -= Module.TWO_PI;
			}
			else if (longitude < -Math.PI)
			{
				longitude += Module.TWO_PI;
			}
			m_pDatumCalc.longitude = longitude;
			double degrees = m_pDatumCalc.longitude * 180.0 / Math.PI;
			// The DMS fields hold only the magnitude; the sign stays in the radian longitude.
			if (degrees < 0.0)
			{
				degrees = 0.0 - degrees;
			}
			short wholeDegrees = (m_long_degrees = (short)(int)degrees);
			double wholeDegreesValue = wholeDegrees;
			short wholeMinutes = (m_long_minutes = (short)((degrees - wholeDegreesValue) * 60.0));
			// Rounds seconds to the nearest thousandth by adding 0.5 before truncating. For
			// example, 59.9996 becomes 60.0.
			double seconds = (int)((degrees * 3600.0 - wholeDegreesValue * 3600.0 - (double)wholeMinutes * 60.0) * 1000.0 + 0.5) / 1000.0;
			m_long_seconds = seconds;
			// Seconds that reach 60 after rounding carry into minutes, and minutes reaching 60
			// carry into degrees.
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

		[return: MarshalAs(UnmanagedType.U1)]
		private bool m_check_license()
		{
			if (!m_license_valid)
			{
				gtLicense license = new gtLicense();
				// The result is cached in m_license_valid, so the key is checked again only until
				// it succeeds.
				bool flag = (m_license_valid = (byte)(license.LicenseKey(null) ? 1 : 0) != 0);
				if (!flag)
				{
					m_copy_err(license);
				}
				// __dtor runs only when ReleaseObject returns 0 and the runtime is not shutting
				// down.
				if (license != null && !Environment.HasShutdownStarted && license.ReleaseObject() == 0)
				{
					license.__dtor();
				}
			}
			return m_license_valid;
		}

		private double m_mod_pi(double a)
		{
			// Same wrapping as in m_set_long_dms, but the value is returned rather than stored.
			if (a > Math.PI || a < -Math.PI)
			{
				a -= (int)(a / Module.TWO_PI) * Module.TWO_PI;
			}
			if (a > Math.PI)
			{
				a -= Module.TWO_PI;
			}
			else if (a < -Math.PI)
			{
				a += Module.TWO_PI;
			}
			return a;
		}

		public new void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
