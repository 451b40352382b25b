namespace MapLibNET
{

using System;
using System.Runtime.InteropServices;
using static Module;

/// <summary>
/// This class manages a position. A position consists of Latitude, Longitude, Altitude,  Easting, Northing, Datum, Zone, and Grid.
/// </summary>
/*! \file gtPosition.h
\brief Main Header File for Manages a gtPosition.

This class manages a position. A position consists of Latitude, Longitude, Altitude,  Easting, Northing, Datum, Zone, and Grid. */ 
unsafe internal partial class gtPosition : gtObject
{
/// <summary>
/// m_pDatumCalc holds the authoritative latitude and longitude in radians, easting, northing, zone,
/// grid and datum; the fields below cache derived values.
/// </summary>
private gtDatumCalc m_pDatumCalc;
private double m_alt_sea_level;
/// <summary>
/// The degree, minute and second fields are unsigned magnitudes; the hemisphere comes from the sign
/// of the radian value in m_pDatumCalc.
/// </summary>
private short m_lat_degrees;
private short m_lat_minutes;
private double m_lat_seconds;
private short m_long_degrees;
private short m_long_minutes;
private double m_long_seconds;
/// <summary>
/// Set when easting or northing were written last, so latitude and longitude must be recomputed
/// before they are read.
/// </summary>
private bool m_datum_dirty;
/// <summary>
/// Set when latitude or longitude were written last, so easting, northing and zone must be
/// recomputed before they are read.
/// </summary>
private bool m_grid_dirty;
private bool m_fresh;
private bool m_license_valid;
/// <summary>
/// Incremented on each accepted change so callers can detect edits by comparing counts.
/// </summary>
private int m_modified_count;
/// <summary>
/// This function copies the complete contents of a position to another position.
/// </summary>
/// <returns>The pointer to the positoin that is returned is a new position and needs to be deleted
/// with destructor to avoid a memory leak.</returns>
/*! \fn gtPosition* Copy();
    \brief This function copies the complete contents of a position to another position.
    \return The pointer to the positoin that is returned is a new position and needs to be deleted
    with DESTRUCTOR to avoid a memory leak.
*/ 
public gtPosition Copy()
{
    // The whole copy runs under the lock so the source cannot change between fields.
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    // The dirty flags are copied as they stand, so the copy recalculates lazily exactly as the
    // source would.
    gtPosition p = new gtPosition( true );
    p.m_pDatumCalc.CopyData( m_pDatumCalc );
    p.m_alt_sea_level = m_alt_sea_level;
    p.m_lat_degrees = m_lat_degrees;
    p.m_lat_minutes = m_lat_minutes;
    p.m_lat_seconds = m_lat_seconds;
    p.m_long_degrees = m_long_degrees;
    p.m_long_minutes = m_long_minutes;
    p.m_long_seconds = m_long_seconds;
    p.m_datum_dirty = m_datum_dirty;
    p.m_grid_dirty = m_grid_dirty;
    // The modified count is not copied, so the new position starts its own count.
    p.m_fresh = m_fresh;
    ExitLock();
    return p;
}//end Copy

/// <summary>
/// Gets the altitude in specified  form. Altitude types supported are
/// MSL and Height above Ellipsoid. Default frm = 0
/// </summary>
/// <returns>Returns the <em>altitude</em>.</returns>
/*! \fn double GetAltitude( short frm = COORDINATE_FRAME_MSL );
    \brief Gets the altitude in specified  form. Altitude types supported are
    MSL and Height above Ellipsoid. Default frm = 0
    \return Returns the <em>altitude</em>.
*/ 
public double GetAltitude( short frm /*=COORDINATE_FRAME_MSL*/ )
{
double r;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    // Easting or northing may have been set last; refresh latitude and longitude before reading.
    m_recalc_lonlat();
    m_fresh = false;
    r = 0.0;
    switch( frm )
    {
    case 1: r = m_pDatumCalc.altitude; break;
    case 0: r = m_alt_sea_level; break;
    // An unknown frame leaves the result at 0.0 and records an error, so check the error state
    // rather than the value.
    default: m_set_err( 10003,ERRMSG_INVALID_ARGUMENT); break;
    }//end switch
    ExitLock();
    return r;
}//end GetAltitude

/// <summary>
/// This function gets a string representing the latitude in dms. dms strings are;
/// DEG SYM, MIN SYM SEC SYM HEMI  and DEG_MIN_SEC Default frm = 0
/// </summary>
/// <returns>Returns a pointer to a new gt.String class containing the <em>Latitude</em> in a dms string.
/// This string memory will need to be deleted with DESTRUCTOR when no longer needed.</returns>
/*! \fn gtString* GetLatitudeString( short frm = STRING_FORMAT_DEG_SYM_MIN_SYM_SEC_SYM_HEMI);
    \brief This function gets a string representing the latitude in dms. dms strings are;
    DEG SYM, MIN SYM SEC SYM HEMI  and DEG_MIN_SEC Default frm = 0
    \return Returns a pointer to a new gt.String class containing the <em>Latitude</em> in a dms string.
    This string memory will need to be deleted with DESTRUCTOR when no longer needed.
*/ 
public unsafe gtString GetLatitudeString( short frm /*=STRING_FORMAT_DEG_SYM_MIN_SYM_SEC_SYM_HEMI*/ )
{
gtString r;
sbyte lbl;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    // The DMS fields and the sign must reflect any pending grid change before the string is built.
    m_recalc_lonlat();
    m_fresh = false;
    r = null;
    // Zero latitude is labelled N because only strictly negative values count as south.
    if (m_pDatumCalc.latitude < 0.0)
      lbl = (sbyte)'S';
    else
      lbl = (sbyte)'N';
    switch( frm )
    {
    case 0: r = new gtString( m_lat_degrees,m_lat_minutes,m_lat_seconds,lbl,0); break;
    // Format 1 passes no hemisphere letter, so the sign is not shown in the string; callers must
    // keep it elsewhere.
    case 1: r = new gtString( m_lat_degrees,m_lat_minutes,m_lat_seconds,0,1); break;
    default: m_set_err( 10003,ERRMSG_INVALID_ARGUMENT); break;
    }//end switch
    ExitLock();
    return r;
}//end GetLatitudeString

/// <summary>
/// This function gets a string representing the Longitude in dms. dms strings are
/// DEG SYM,MIN SYM SEC SYM HEMI  and DEG_MIN_SEC Default frm = 0
/// </summary>
/// <returns>Returns a pointer to a new gt.String class containing the <em>Longitude</em> in a dms string.
/// This string memory will need to be deleted with DESTRUCTOR when no longer needed.</returns>
/*! \fn gtString* GetLongitudeString( short frm = STRING_FORMAT_DEG_SYM_MIN_SYM_SEC_SYM_HEMI);
    \brief This function gets a string representing the Longitude in dms. dms strings are
    DEG SYM,MIN SYM SEC SYM HEMI  and DEG_MIN_SEC Default frm = 0
    \return Returns a pointer to a new gt.String class containing the <em>Longitude</em> in a dms string.
    This string memory will need to be deleted with DESTRUCTOR when no longer needed.
*/ 
public unsafe gtString GetLongitudeString( short frm /*=STRING_FORMAT_DEG_SYM_MIN_SYM_SEC_SYM_HEMI*/ )
{
gtString r;
sbyte lbl;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_recalc_lonlat();
    m_fresh = false;
    r = null;
    // Zero longitude is labelled E because only strictly negative values count as west.
    if (m_pDatumCalc.longitude < 0.0)
      lbl = (sbyte)'W';
    else
      lbl = (sbyte)'E';
    switch( frm )
    {
    case 0: r = new gtString( m_long_degrees,m_long_minutes,m_long_seconds,lbl,0); break;
    case 1: r = new gtString( m_long_degrees,m_long_minutes,m_long_seconds,0,2); break;
    default: m_set_err( 10003,ERRMSG_INVALID_ARGUMENT); break;
    }//end switch
    ExitLock();
    return r;
}//end GetLongitudeString

/// <summary>
/// This function gets the Latitude in radians.
/// </summary>
/// <returns>Returns the <em>Latitude in radians</em>.</returns>
/*! \fn double GetLatitudeRads( );
    \brief This function gets the Latitude in radians.
    \return Returns the <em>Latitude in radians</em>.
*/ 
public double GetLatitudeRads()
{
double r;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_recalc_lonlat();
    m_fresh = false;
    r = m_pDatumCalc.latitude;
    ExitLock();
    return r;
}//end GetLatitudeRads

/// <summary>
/// This function gets the Longitude in radians.
/// </summary>
/// <returns>Returns the <em>Longitude in radians</em>.</returns>
/*! \fn double GetLongitudeRads( );
    \brief This function gets the Longitude in radians.
    \return Returns the <em>Longitude in radians</em>.
*/ 
public double GetLongitudeRads()
{
double r;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_recalc_lonlat();
    m_fresh = false;
    r = m_pDatumCalc.longitude;
    ExitLock();
    return r;
}//end GetLongitudeRads

/// <summary>
/// This function sets the Latitude in radians.
/// </summary>
/// <param name="v">the Latitude in radians</param>
/*! \fn void SetLatitudeRads( double v );
    \brief This function sets the Latitude in radians.
    \param v the Latitude in radians
*/ 
public unsafe void SetLatitudeRads( double v )
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    // PI_2 is the pole; values beyond plus or minus 90 degrees are rejected and nothing is
    // changed.
    if (((v > PI_2) || (v < -(PI_2))))
    {
      m_set_err(10003,ERRMSG_INVALID_LATITUDE);
    }
    else
    {
      m_pDatumCalc.latitude = v;
      m_set_lat_dms();
      // The grid is now stale and the radian value is authoritative, so clearing m_datum_dirty
      // stops a later read from overwriting it from old easting and northing.
      m_grid_dirty = true;
      m_datum_dirty = false;
      m_modified_count++;
    }//end if..else
    ExitLock();
}//end SetLatitudeRads

/// <summary>
/// This function sets the Longitude in radians.
/// </summary>
/// <param name="v">the Longitude in radians</param>
/*! \fn void SetLongitudeRads( double v );
    \brief This function sets the Longitude in radians.
    \param v the Longitude in radians
*/ 
public void SetLongitudeRads( double v )
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    // Longitude is not range checked here; m_set_long_dms wraps it into plus or minus pi, so 270
    // degrees is stored as -90.
    m_pDatumCalc.longitude = v;
    m_set_long_dms();
    m_grid_dirty = true;
    m_datum_dirty = false;
    m_modified_count++;
    ExitLock();
}//end SetLongitudeRads

/// <summary>
/// This function gets the Latitude in decimal degrees.
/// </summary>
/// <returns>Returns the <em>Latitude in decimal degrees.</em></returns>
/*! \fn double GetLatitudeDecDeg( );
    \brief This function gets the Latitude in decimal degrees.
    \return Returns the <em>Latitude in decimal degrees.</em>
*/ 
public double GetLatitudeDecDeg()
{
    return (GetLatitudeRads() * RADS_TO_DEGS);
}//end GetLatitudeDD

/// <summary>
/// This function gets the Longitude in decimal degrees.
/// </summary>
/// <returns>Returns the <em>Longitude in decimal degrees</em>.</returns>
/*! \fn double GetLongitudeDecDeg( );
    \brief This function gets the Longitude in decimal degrees.
    \return Returns the <em>Longitude in decimal degrees</em>.
*/ 
public double GetLongitudeDecDeg()
{
    return (GetLongitudeRads() * RADS_TO_DEGS);
}//end GetLongitudeDD

/// <summary>
/// This function sets the Latitude in decimal degrees.
/// </summary>
/// <param name="v">the Latitude in decimal degrees.</param>
/*! \fn void SetLatitudeDecDeg( double v );
    \brief This function sets the Latitude in decimal degrees.
    \param v the Latitude in decimal degrees.
*/ 
public void SetLatitudeDecDeg( double v )
{
    // Range checking happens in radians, so 91 degrees is rejected as 1.588 radians exceeds PI_2.
    SetLatitudeRads( v*DEGS_TO_RADS );
}//end SetLatitudeDD

/// <summary>
/// This function sets the Longitude in decimal degrees.
/// </summary>
/// <param name="v">the Longitude in decimal degrees.</param>
/*! \fn void SetLongitudeDecDeg( double v );
    \brief This function sets the Longitude in decimal degrees.
    \param v the Longitude in decimal degrees.
*/ 
public void SetLongitudeDecDeg( double v )
{
    SetLongitudeRads( v*DEGS_TO_RADS );
}//end SetLongitudeDD

/// <summary>
/// This function sets the Latitude c.
/// </summary>
/// <param name="degrees">The number of degrees in the angle.</param>
/// <param name="minutes">The number of minutes in the angle.</param>
/// <param name="seconds">The number of seconds in the angle.</param>
/// <param name="hemi">The hemisphere indicator.</param>
/*! \fn void SetLatitudeDMS( double degrees,double minutes,double seconds,gtString* hemi);
    \brief This function sets the Latitude c.
    \param degrees The number of degrees in the angle.
    \param minutes The number of minutes in the angle.
    \param seconds The number of seconds in the angle.
    \param hemi The hemisphere indicator.
*/ 
public unsafe void SetLatitudeDMS( double degrees,double minutes,double seconds,gtString hemi )
{
double degs_rads;
double mins_rads;
double secs_rads;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    // The parts are summed as given, so a negative degree with a positive minute partly cancels;
    // pass magnitudes and use hemi for the sign.
    degs_rads = degrees * DEGS_TO_RADS;
    mins_rads = minutes * MINS_TO_RADS;
    secs_rads = seconds * SECS_TO_RADS;
    double r = degs_rads + mins_rads + secs_rads;
    // Only an uppercase 'S' as the first character negates; any other letter means north. A null
    // hemi would fail on GetChar.
    if (hemi.GetChar(0) == 'S') r = -r;
    if (((r > PI_2) || (r < -(PI_2))))
    {
      // The check follows the sign flip, so 90 degrees 0 minutes 1 second S is rejected as below
      // the south pole.
      m_set_err(10003,ERRMSG_DEGREES_BETWEEN_0_AND_90);
    }
    else
    {
      m_pDatumCalc.latitude = r;
      m_set_lat_dms();
      m_grid_dirty = true;
      m_datum_dirty = false;
      m_modified_count++;
    }//end if..else
    ExitLock();
}//end SetLatitudeDMS

/// <summary>
/// This function sets the Longitude c.
/// </summary>
/// <param name="degrees">The number of degrees in the angle.</param>
/// <param name="minutes">The number of minutes in the angle.</param>
/// <param name="seconds">The number of seconds in the angle.</param>
/// <param name="hemi">The hemisphere indicator.</param>
/*! \fn void SetLongitudeDMS( double degrees,double minutes,double seconds,gtString* hemi );
    \brief This function sets the Longitude c.
    \param degrees The number of degrees in the angle.
    \param minutes The number of minutes in the angle.
    \param seconds The number of seconds in the angle.
    \param hemi The hemisphere indicator.
*/ 
public void SetLongitudeDMS( double degrees,double minutes,double seconds,gtString hemi )
{
double degs_rads;
double mins_rads;
double secs_rads;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    degs_rads = degrees * DEGS_TO_RADS;
    mins_rads = minutes * MINS_TO_RADS;
    secs_rads = seconds * SECS_TO_RADS;
    double r = degs_rads + mins_rads + secs_rads;
    // Only an uppercase 'W' as the first character negates; any other letter means east.
    if (hemi.GetChar(0) == 'W') r = -r;
    m_pDatumCalc.longitude = r;
    m_set_long_dms();
    m_grid_dirty = true;
    m_datum_dirty = false;
    m_modified_count++;
    ExitLock();
}//end SetLongitudeDMS

/// <summary>
/// This function sets the altitude.
/// </summary>
/// <param name="alt">The altitude to set the position to.</param>
/// <param name="frm">The <em>HAE(Height Above Ellipsoid)</em> or the <em>MSL(Mean Sea Level)</em> frame.
/// MSL is0 and HAE is 1. Default frm = 0</param>
/*! \fn void SetAltitude( double alt,short frm = COORDINATE_FRAME_MSL );
    \brief This function sets the altitude.
    \param alt The altitude to set the position to.
    \param frm The <em>HAE(Height Above Ellipsoid)</em> or the <em>MSL(Mean Sea Level)</em> frame.
    MSL is0 and HAE is 1. Default frm = 0
*/ 
public unsafe void SetAltitude( double alt,short frm /*=COORDINATE_FRAME_MSL*/ )
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    switch( frm )
    {
    // Frame 1 is height above ellipsoid, stored in the datum calculator; frame 0 is mean sea
    // level, stored locally. The two are not converted into each other here.
    case 1: m_pDatumCalc.altitude = alt; break;
    case 0: m_alt_sea_level = alt; break;
    default: m_set_err(10003,ERRMSG_INVALID_ARGUMENT); break;
    }//end switch
    // The count rises even when the frame is invalid and nothing was stored.
    m_modified_count++;
    ExitLock();
}//end SetAltitude

/// <summary>
/// This function gets the datum index stored in the position.
/// See <see cref="Datums"/> for Datum Enums.
/// </summary>
/// <returns>Returns the <em>datum index</em>.</returns>
/*! \fn short GetDatum( );
    \brief This function gets the datum index stored in the position.
    See \a Datums for datum enums.
    \return Returns the <em>datum index</em>.
*/ 
public short GetDatum()
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    short r = m_pDatumCalc.datumInx;
    ExitLock();
    return r;
}//end GetDatum

/// <summary>
/// This function sets the Easting.
/// </summary>
/// <param name="v">The new Easting</param>
/*! \fn void SetEasting( double v );
    \brief This function sets the Easting.
    \param v The new Easting
*/ 
public void SetEasting( double v )
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    m_pDatumCalc.easting = v;
    // Easting and northing are now authoritative, so the grid must not be recomputed over them;
    // latitude and longitude become stale instead.
    m_grid_dirty = false;
    m_datum_dirty = true;
    m_modified_count++;
    ExitLock();
}//end SetEasting

/// <summary>
/// This function sets the Northing.
/// </summary>
/// <param name="v">The new Northing.</param>
/*! \fn void SetNorthing( double v );
    \brief This function sets the Northing.
    \param v The new Northing.
*/ 
public void SetNorthing( double v )
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    m_pDatumCalc.northing = v;
    m_grid_dirty = false;
    m_datum_dirty = true;
    m_modified_count++;
    ExitLock();
}//end SetNorthing

/// <summary>
/// This function sets the zone. If the grid is MGRS just pass the grid zone number.
/// If the number is out of range nothing is set and an error number and error message
/// is set.
/// </summary>
/// <param name="zone_str">The zone grid number to set e.g. Zone <em>11</em>.</param>
/*! \fn void SetZoneStr( gtString* zone_str );
    \brief This function sets the zone. If the grid is MGRS just pass the grid zone number.
    If the number is out of range nothing is set and an error number and error message
    is set.
    \param zone_str The zone grid number to set e.g. Zone \a 11.
*/ 
public unsafe void SetZoneStr( gtString zone_str )
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    // The zone is parsed before any check; an equal zone returns early without clearing a fixed
    // UTM zone or counting a change.
    short z = zone_str.ToShort();
    m_fresh = false;
    if (m_pDatumCalc.zoneNum == z)
    {
      ExitLock();
      return;//no need to update
    }//end if
    // Any previous fixed zone is dropped before validation, so a rejected zone still leaves no
    // fixed zone in force.
    m_pDatumCalc.fixed_utm_zone = 0;
    // These grid indexes accept zones 1 to 60 and pin the zone so later grid output uses it
    // instead of one derived from longitude.
    if ((m_pDatumCalc.gridInx == 1) || (m_pDatumCalc.gridInx == 2) || (m_pDatumCalc.gridInx == 13) ||
        (m_pDatumCalc.gridInx == 16) || (m_pDatumCalc.gridInx == 15) || (m_pDatumCalc.gridInx == 28) ||
        (m_pDatumCalc.gridInx == 33) || (m_pDatumCalc.gridInx == 32) || (m_pDatumCalc.gridInx == 47))
    {
      if (z < 1 || z > 60)
      {
        m_set_err(10003,ERRMSG_INVALID_ZONE);
        ExitLock();
        return;
      }//end if
      // Latitude and longitude are brought up to date before the zone changes, since the grid will
      // be recomputed from them in the new zone.
      m_recalc_lonlat();
      m_pDatumCalc.fixed_utm_zone = z;
      // A latitude band after the number ("56H") gives the hemisphere.
      sbyte band = zone_str.GetChar(zone_str.Len() - 1);
      m_pDatumCalc.zone_band = (band >= 'C' && band <= 'X') ? band : (sbyte)0;
      m_grid_dirty = true;
    }//end if
    else if (m_pDatumCalc.gridInx == 29)
    {
      if (z <  1 || z > 10)
      {
        m_set_err(10003,ERRMSG_INVALID_ZONE);
        ExitLock();
        return;
      }//end if
      m_recalc_lonlat();
      m_pDatumCalc.fixed_utm_zone = z;
      m_grid_dirty = true;
    }//end if
    else if (m_pDatumCalc.gridInx == 31)
    {
      // For grids 31 and 30 the zone must be found in the calculator's zone table; -1 means it is
      // not listed.
      if (m_pDatumCalc.GetSpcs83Inx(z) == -1)
      {
        m_set_err(10003,ERRMSG_INVALID_ZONE);
        ExitLock();
        return;
      }//end if
      m_recalc_lonlat();
      m_grid_dirty = true;
    }//end if
    else if (m_pDatumCalc.gridInx == 30)
    {
      if (m_pDatumCalc.GetSpcs27Inx(z) == -1)
      {
        m_set_err(10003,ERRMSG_INVALID_ZONE);
        ExitLock();
        return;
      }//end if
      m_recalc_lonlat();
      m_grid_dirty = true;
    }//end if
    else if (m_pDatumCalc.gridInx == 48)
    {
      if ((z < 1 || z > 2))
      {
        m_set_err(10003,ERRMSG_INVALID_ZONE);
        ExitLock();
        return;
      }//end if
      m_recalc_lonlat();
      m_grid_dirty = true;
    }//end if
    else
    {
      ExitLock();
      return;
    }//end if
    // The stored zone number and count change only when no error arose in the steps above,
    // including from m_recalc_lonlat.
    if (m_err_num == 0)
    {
      m_pDatumCalc.zoneNum = z;
      m_modified_count++;
    }//end if
    ExitLock();
}//end SetZoneStr

/// <summary>
/// This function gets the grid zone number. This will return the grid
/// designation e.g. 11 for UTM.
/// </summary>
/// <returns>Returns the pointer to a <em>new gt.String</em> class containing the grid zone number.
/// This memory will need to be deleted with DESTRUCTOR when no longer needed.</returns>
/*! \fn gtString* GetZoneStr( );
    \brief This function gets the grid zone number. This will return the grid
    designation e.g. 11 for UTM.
    \return Returns the pointer to a \a new \a gt.String class containing the grid zone number.
    This memory will need to be deleted with DESTRUCTOR when no longer needed.
*/ 
public gtString GetZoneStr()
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    // Grid index 0 has no grid to recompute, so the zone string is read as stored.
    if (m_pDatumCalc.gridInx != 0)
    {
      m_recalc_grid();
      m_fresh = false;
    }//end if
    gtString r = m_pDatumCalc.GetZoneStr();
    ExitLock();
    return r;
}//end GetZoneStr

/// <summary>
/// This function gets the index that represents the grid.
/// See <see cref="Grids"/> for a list of valid grid Enums. If
/// there is no grid set <see cref="NONE"/> is returned.
/// </summary>
/// <returns>Returns the <em>index</em> that is an <see cref="Grids"/> enum.</returns>
/*! \fn short GetGrid( );
    \brief This function gets the index that represents the grid.
    See \a Grids for a list of valid grid enums. If
    there is no grid set #NONE is returned.
    \return Returns the <em>index</em> that is an \a Grids enum.
*/ 
public short GetGrid()
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    short r = m_pDatumCalc.gridInx;
    ExitLock();
    return r;
}//end GetGrid

/// <summary>
/// This function gets the modified count. This count is incremented each time a change is made to
/// the position.
/// </summary>
/// <returns>Returns the <em>modified number</em>.</returns>
/*! \fn long GetModifiedCount( );
    \brief This function gets the modified count. This count is incremented each time a change is made to
    the position.
    \return Returns the <em>modified number</em>.
*/ 
public int GetModifiedCount()
{
    // Read without the lock; the value may lag a change running on another thread.
    return m_modified_count;
}//end GetModifiedCount

/// <summary>
/// This function checks to see if the passed position has a <em>grid</em> and <em>zone</em>
/// the same as this position.
/// The grid and zone must be the same or this function will return <see cref="MapLibAPI.FALSE"/>.
/// </summary>
/// <param name="pos">The position to check against.</param>
/// <returns>Returns <see cref="MapLibAPI.TRUE"/> if the grid and zone are the same.</returns>
/*! \fn bool IsSameGrid( gtPosition* pos );
    \brief This function checks to see if the passed position has a \a grid and \a zone
    the same as this position.
    The grid and zone must be the same or this function will return FALSE.
    \param pos The position to check against.
    \return Returns #TRUE if the grid and zone are the same.
*/ 
[return: MarshalAs(UnmanagedType.U1)]
public bool IsSameGrid( gtPosition pos )
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    if (pos == null)
    {
      ExitLock();
      return false;
    }//end if
    gtString tmp_zone_str = null;
    gtCustomGrid tmp_grid = null;
    gtCustomGrid pos_tmp_grid = null;
    bool r = false;
    if (m_pDatumCalc.gridInx != 0)
    {
      // Custom grids (index 52) are equal only when their definitions compare equal, not by index
      // alone.
      if ((m_pDatumCalc.gridInx == 52) && (pos.GetGrid() == 52))
      {
        pos_tmp_grid = pos.GetCustomGrid();
        tmp_grid = GetCustomGrid();
        r = tmp_grid.Compare(pos_tmp_grid);
        // Each temporary object returned by a getter is released here and destroyed when its count
        // reaches zero, unless the process is shutting down.
        if (pos_tmp_grid != null && !Environment.HasShutdownStarted && pos_tmp_grid.ReleaseObject() == 0) pos_tmp_grid.__dtor();
        if (tmp_grid != null && !Environment.HasShutdownStarted && tmp_grid.ReleaseObject() == 0) tmp_grid.__dtor();
      }//end if
      else if (m_pDatumCalc.gridInx == pos.GetGrid())
      {
        tmp_zone_str = pos.GetZoneStr();
        int zone_num;
        // A null zone string counts as zone 0, so it matches only a position whose zone number is
        // also 0.
        if (tmp_zone_str != null) zone_num=tmp_zone_str.ToInt(); else zone_num=0;
        m_recalc_grid();
        if (m_pDatumCalc.zoneNum == zone_num) r = true;
        if (tmp_zone_str != null && !Environment.HasShutdownStarted && tmp_zone_str.ReleaseObject() == 0) tmp_zone_str.__dtor();
      }//end if
    }//end if
    ExitLock();
    return r;
}//end IsSameGrid

/// <summary>
/// This function checks to see if the passed position has a <em>datum</em> the
/// same as this position.
/// The datum must be the same or this function will return <see cref="MapLibAPI.FALSE"/>.
/// </summary>
/// <param name="pos">pos The position to check against.</param>
/// <returns>Returns <see cref="MapLibAPI.TRUE"/> if the datum are the same.</returns>
/*! \fn bool IsSameDatum( gtPosition* pos );
    \brief This function checks to see if the passed position has a \a datum the
    same as this position.
    The datum must be the same or this function will return FALSE.
    \param pos pos The position to check against.
    \return Returns #TRUE if the datum are the same.
*/ 
[return: MarshalAs(UnmanagedType.U1)]
public bool IsSameDatum( gtPosition pos )
{
bool r;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    if (pos == null)
    {
      ExitLock();
      return false;
    }//end if
    r = false;
    gtCustomDatum cust1;
    gtCustomDatum cust2;
    // Custom datums (index 28) are compared by definition; any other datum matches on index alone.
    if ((m_pDatumCalc.datumInx == 28) && (pos.GetDatum() == 28))
    {
      cust2 = pos.GetCustomDatum();
      cust1 = GetCustomDatum();
      r = cust1.Compare(cust2);
      if (cust2 != null && !Environment.HasShutdownStarted && cust2.ReleaseObject() == 0) cust2.__dtor();
      if (cust1 != null && !Environment.HasShutdownStarted && cust1.ReleaseObject() == 0) cust1.__dtor();
    }//end if
    else if (m_pDatumCalc.datumInx == pos.GetDatum())
    {
      r = true;
    }//end if
    ExitLock();
    return r;
}//end IsSameDatum

/// <summary>
/// This function makes this position have the <em>grid</em> and 
/// <em>zone</em> the same as the passed position.
/// </summary>
/// <param name="pos">The position we use to make this position have the same grid and zone as.</param>
/*! \fn void MakeSameGrid( gtPosition* pos );
    \brief This function makes this position have the \a grid and 
    \a zone the same as the passed position.
    \param pos The position we use to make this position have the same grid and zone as.
*/ 
public void MakeSameGrid( gtPosition pos )
{
gtString tmp_zone_str;
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    // A source with no grid leaves this position's grid unchanged.
    if ((pos == null) || (pos.GetGrid() == 0))
    {
      ExitLock();
      return;
    }//end if
    if (pos.GetGrid() == 52)
    {
      gtCustomGrid tmp_grid = pos.GetCustomGrid();
      SetCustomGrid( tmp_grid );
      if (tmp_grid != null && !Environment.HasShutdownStarted && tmp_grid.ReleaseObject() == 0) tmp_grid.__dtor();
    }//end if
    else
    {
      // The zone is read before SetGrid, and SetGrid must run first so SetZoneStr validates
      // against the new grid.
      tmp_zone_str = pos.GetZoneStr();
      SetGrid( pos.GetGrid() );
      SetZoneStr( tmp_zone_str );
      if (tmp_zone_str != null && !Environment.HasShutdownStarted && tmp_zone_str.ReleaseObject() == 0) tmp_zone_str.__dtor();
    }//end if
    ExitLock();
}//end MakeSameGrid

/// <summary>
/// This function makes this position have the <em>datum</em> the same as the passed position.
/// </summary>
/// <param name="pos">The position we use to make this position have the same datum as.</param>
/*! \fn void MakeSameDatum( gtPosition* pos );
    \brief This function makes this position have the \a datum the same as the passed position.
    \param pos The position we use to make this position have the same datum as.
*/ 
public void MakeSameDatum( gtPosition pos )
{
    EnterLock();
    if (m_err_num != 0) m_clear_err0();
    if (pos == null)
    {
      ExitLock();
      return;
    }//end if
    if (pos.GetDatum() == 28)
    {
      gtCustomDatum tmp_datum = pos.GetCustomDatum();
      SetCustomDatum( tmp_datum );
      if (tmp_datum != null && !Environment.HasShutdownStarted && tmp_datum.ReleaseObject() == 0) tmp_datum.__dtor();
    }//end if
    else
    {
      SetDatum( pos.GetDatum() );
    }//end if
    ExitLock();
}//end MakeSameDatum

/// <summary>
/// This function sets the datum (see <see cref="Datums"/>). Latitude and longitude are converted
/// into the new datum, unless the position is still fresh (nothing set or read yet). A datum with
/// no parameters sets an error and changes nothing.
/// </summary>
/// <param name="v">The datum index.</param>
public void SetDatum( short v )
{
    EnterLock();
    m_set_datum( v, null );
    ExitLock();
}//end SetDatum

/// <summary>
/// This function sets a custom datum; latitude and longitude are converted as by SetDatum.
/// </summary>
/// <param name="v">The custom datum; the position keeps a reference to it.</param>
public void SetCustomDatum( gtCustomDatum v )
{
    EnterLock();
    m_set_datum( 28, v );
    ExitLock();
}//end SetCustomDatum

/// <summary>
/// This function sets the grid (see <see cref="Grids"/>): none (0), UTM (1) or custom (52). The zone
/// is found anew from the position. A grid with no parameters sets an error and changes nothing.
/// </summary>
/// <param name="v">The grid index.</param>
public void SetGrid( short v )
{
    EnterLock();
    m_set_grid( v, null );
    ExitLock();
}//end SetGrid

/// <summary>
/// This function sets a custom grid.
/// </summary>
/// <param name="v">The custom grid; the position keeps a reference to it.</param>
public void SetCustomGrid( gtCustomGrid v )
{
    EnterLock();
    m_set_grid( 52, v );
    ExitLock();
}//end SetCustomGrid

private void m_set_datum( short v, gtCustomDatum custom )
{
    if (m_err_num != 0) m_clear_err0();
    // Easting and northing set last are turned into latitude and longitude on the old datum first.
    m_recalc_lonlat();
    if (m_err_num == 0)
    {
      m_pDatumCalc.ChangeDatum( v, custom, !m_fresh );
      if (m_copy_err( m_pDatumCalc ) == 0)
      {
        m_set_lat_dms();
        m_set_long_dms();
        m_grid_dirty = true;
        m_modified_count++;
      }//end if
    }//end if
    m_fresh = false;
}//end m_set_datum

private void m_set_grid( short v, gtCustomGrid custom )
{
    if (m_err_num != 0) m_clear_err0();
    m_fresh = false;
    // Easting and northing set last belong to the old grid: latitude and longitude come first.
    m_recalc_lonlat();
    if (m_err_num == 0)
    {
      if (v == 52 && custom != null) m_pDatumCalc.SetCustomGrid( custom );
      else m_pDatumCalc.SetGrid( v );
      if (m_copy_err( m_pDatumCalc ) == 0)
      {
        m_grid_dirty = true;
        m_modified_count++;
      }//end if
    }//end if
}//end m_set_grid

/// <summary>
/// This function gets the custom grid.
/// </summary>
/// <returns>Retursn the pointer to a <em>new gtCustomGrid</em> class.</returns>
/*! \fn gtCustomGrid* GetCustomGrid();
    \brief This function gets the custom grid.
    \return Retursn the pointer to a \a new gtCustomGrid class.
*/ 
public gtCustomGrid GetCustomGrid()
{
    EnterLock();
    gtCustomGrid r = m_pDatumCalc.GetCustomGrid();
    ExitLock();
    return r;
}//end GetCustomGrid

/// <summary>
/// This function gets the custom datum.
/// </summary>
/// <returns>Retursn the pointer to a <em>new gtCustomDatum</em> class.</returns>
/*! \fn gtCustomDatum* GetCustomDatum();
    \brief This function gets the custom datum.
    \return Retursn the pointer to a \a new gtCustomDatum class.
*/ 
public gtCustomDatum GetCustomDatum()
{
    EnterLock();
    gtCustomDatum r = m_pDatumCalc.GetCustomDatum();
    ExitLock();
    return r;
}//end GetCustomDatum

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
}//end m_init

/// <summary>
/// If the conversion reports an error the dirty flag stays set, so the next read tries again and
/// the DMS cache is left unchanged.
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
      }//end if
    }//end if
}//end m_recalc_lonlat

private void m_set_lat_dms()
{
double secs;
double absv;
double degs;
double mins;
    absv = m_pDatumCalc.latitude * RADS_TO_DEGS;
    if (absv < 0.0)
      degs = -absv;
    else
      degs = absv;
    m_lat_degrees = (short)degs;
    mins = (degs - m_lat_degrees);
    m_lat_minutes = (short)( mins * 60.0 );
    secs = (degs * 3600.0) - (m_lat_degrees * 3600.0) - (m_lat_minutes * 60.0);
    secs += 0.0005;
    secs = (int)(secs * 1000.0);
    secs = secs * 0.001;
    if (secs >= 60.0)
    {
      secs -= 60.0;
      m_lat_minutes += 1;
    }//end if
    m_lat_seconds = secs;
    if (m_lat_minutes >= 60)
    {
      m_lat_minutes -= 60;
      m_lat_degrees += 1;
    }//end if
}//end m_set_lat_dms

/// <summary>
/// Converts a math angle (radians counterclockwise from east) to a bearing in degrees clockwise
/// from north, in the range 0 to 360: 0 radians gives 90, pi gives 270.
/// </summary>
private double m_trig_to_bearing( double v )
{
    v = PI_2 - v;
    if (v < 0.0) v += TWO_PI;
    v = v * RADS_TO_DEGS;
    return v;
}//end m_trig_to_bearing

/// <summary>
/// The inverse gives radians without wrapping: a bearing of 90 gives 0, 270 gives -pi.
/// </summary>
private double m_bearing_to_trig( double v )
{
    return (PI_2 - (v * DEGS_TO_RADS));
}//end m_bearing_to_trig

};//end gtPosition

}//end MapLibNET
