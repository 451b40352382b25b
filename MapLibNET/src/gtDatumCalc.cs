using System;
using System.Windows.Forms;

namespace MapLibNET
{
    partial class gtDatumCalc : gtObject
    {
        /// <summary>
        /// The UTM latitude band letter ('C' to 'X', south below 'N') of the zone, 0 when not known:
        /// set by CalcGrid and by a zone such as "56H"; CalcLongLat takes the hemisphere from it.
        /// </summary>
        public sbyte zone_band;
        private sbyte m_last_zone_band;


        // constructor
        public gtDatumCalc()
        {
            bool ctor_completed = false;
            try
            {
                altitude = 0.0;
                latitude = 0.0;
                longitude = 0.0;
                datumInx = 1;
                northing = 0.0;
                easting = 0.0;
                gridInx = 0;
                zoneNum = 0;
                fixed_utm_zone = 0;
                m_zone_str = null;
                m_last_zone_num = -1;
                m_custom_datum = null;
                m_custom_grid = null;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed) { this.__dtor(); }
            }
        }


        /// <summary>
        /// Returns tan(pi/4 - lat/2) divided by ((1 - e sin lat)/(1 + e sin lat))^(e/2). Here e is
        /// the eccentricity itself, not its square. At lat = 0 the result is 1.
        /// </summary>
        private double m_lambert_t(double lat, double e)
        {
            double sin_temp;
            double tan_term  = Math.Tan(Module.M_PI4 - lat * 0.5);
            sin_temp = Math.Sin(lat);
            double con = (1.0 - (e * sin_temp)) / (1.0 + (e * sin_temp));

            double h = Math.Pow(con, e * 0.5);
            return tan_term / h;
        }


        /// <summary>
        /// Meridian arc length from the equator to lat, as a series in e2 up to e2 cubed, scaled by
        /// the semi-major axis a. At lat = 0 it returns 0.
        /// </summary>
        private double m_transverse_M(double lat, double e2, double a)
        {

            double  sin_2lat,  sin_4lat,  three_e4,  e6_term;
            double e4 = (e2 * e2);
            double e6 = e4 * e2;
            sin_2lat = Math.Sin(2.0 * lat);
            sin_4lat = Math.Sin(4.0 * lat);
            three_e4 = e4 * 3.0;
            e6_term = e6 * 45.0 * (1.0 / 1024.0);
            return (((1.0 - (e2 / 4.0) - e4 * (3.0 / 64.0) - e6 * (5.0 / 256.0)) * lat - ((e2 * 3.0 / 8.0) + three_e4 * (1.0 / 32.0) + e6_term) * sin_2lat + ((e4 * 15.0 / 256.0) + e6_term) * sin_4lat - Math.Sin(6.0 * lat) * (e6 * 35.0 / 3072.0)) * a);
        }


        /// <summary>
        /// cos(lat) / sqrt(1 - e2 sin^2 lat); at lat = 0 this is 1.
        /// </summary>
        private double m_lambert_m(double lat, double e2)
        {
            double sin_temp;
            double temp = Math.Cos(lat);

            sin_temp = Math.Sin(lat);
            return (temp / Math.Sqrt(1.0 - ((sin_temp * sin_temp) * e2)));
        }


        /// <summary>
        /// Copies the values out through the getters. Those getters clear this datum's error state
        /// as a side effect.
        /// </summary>
        private unsafe void m_from_custom_datum(gtCustomDatum custom_datum,
                                    gtEllipsoid *ellipsoid,
                                    gtDatum *datum)
        {
            datum->delta_x             = custom_datum.GetDeltaX();
            datum->delta_y             = custom_datum.GetDeltaY();
            datum->delta_z             = custom_datum.GetDeltaZ();
            datum->rot_x               = custom_datum.GetRotXRads();
            datum->rot_y               = custom_datum.GetRotYRads();
            datum->rot_z               = custom_datum.GetRotZRads();
            datum->scale               = custom_datum.GetScaleFactor();
            datum->transformable       = custom_datum.GetTransformable();
            ellipsoid->e2              = custom_datum.GetE2();
            ellipsoid->semi_major_axis = custom_datum.GetSemiMajorAxis();
        }


        private unsafe void m_from_custom_grid(gtCustomGrid custom_grid,
                                   gtGrid *grid)
        {
            grid->algorithm            = (short)custom_grid.GetAlgorithm();
            grid->datum_inx            = custom_grid.GetDatumInx();
            grid->false_easting        = custom_grid.GetFalseEasting();
            grid->false_northing       = custom_grid.GetFalseNorthing();
            grid->longitude_of_origin  = custom_grid.GetLongitudeOfOriginRads();
            grid->latitude_of_origin   = custom_grid.GetLatitudeOfOriginRads();
            grid->latitude_sp1         = custom_grid.GetLatitudeSP1Rads();
            grid->latitude_sp2         = custom_grid.GetLatitudeSP2Rads();
            grid->scale_factor         = custom_grid.GetScaleFactor();
        }

 
        /// <summary>
        /// Always marks the datum transformable, whatever the source record held. SetE2 also stores
        /// the absolute value of e2.
        /// </summary>
        private unsafe void m_to_custom_datum(gtEllipsoid *ellipsoid,
                                  gtDatum *datum,
                                  gtCustomDatum custom_datum)
        {
            custom_datum.SetDeltaX           (datum->delta_x);
            custom_datum.SetDeltaY           (datum->delta_y);
            custom_datum.SetDeltaZ           (datum->delta_z);
            custom_datum.SetRotXRads         (datum->rot_x);
            custom_datum.SetRotYRads         (datum->rot_y);
            custom_datum.SetRotZRads         (datum->rot_z);
            custom_datum.SetScaleFactor      (datum->scale);
            custom_datum.SetTransformable    (true);
            custom_datum.SetE2               (ellipsoid->e2);
            custom_datum.SetSemiMajorAxis    (ellipsoid->semi_major_axis);
        }

 
        private unsafe void m_to_custom_grid(gtGrid *grid,
                                 gtCustomGrid custom_grid)
        {
            custom_grid.SetAlgorithm         (grid->algorithm);
            // Sets the index last-written from the record, so it can replace the custom-datum
            // index 28.
            custom_grid.SetDatumInx          (grid->datum_inx);
            custom_grid.SetFalseEasting      (grid->false_easting);
            custom_grid.SetFalseNorthing     (grid->false_northing);
            custom_grid.SetLongitudeOfOriginRads (grid->longitude_of_origin);
            custom_grid.SetLatitudeOfOriginRads  (grid->latitude_of_origin);
            custom_grid.SetLatitudeSP1Rads   (grid->latitude_sp1);
            custom_grid.SetLatitudeSP2Rads   (grid->latitude_sp2);
            custom_grid.SetScaleFactor       (grid->scale_factor);
        }


        /// <summary>
        /// Computes zaklad to the power exponent through log and exp. zaklad must be positive: zero
        /// gives 0 or infinity, and a negative value gives NaN.
        /// </summary>
        private double m_mocni(double zaklad, double exponent)
        {
	        double tmp = Math.Log (zaklad);
	        return (Math.Exp (tmp*exponent));
        }


        /// <summary>
        /// Latitude and longitude in radians, relative to Greenwich, to the national grid. The
        /// longitude is shifted by the same offset as m_GreenwichFerro before scaling. Both outputs
        /// are negated, so points in the covered area come out as negative northing and easting.
        /// </summary>
        private unsafe void m_KrovakFLXY(double dblLat, double dblLon, double *dblNorthing, double *dblEasting)
        {
            double z;
            double lat, derLat;
            double lng, derLng;
            double alpha, sinAlpha, cosAlpha;
            double ena1, costAlpha, a, root;
            double temp;


	        z = (1 - 0.0816968303 * Math.Sin (dblLat)) / ((Math.Sin (dblLat)) * 0.0816968303 + 1);
            z = Math.Log(z);
            z = Math.Exp(z * 0.0408728220115509);

	        ena1=Math.Tan(dblLat*0.5+Module.M_PI4);

            temp = Math.Log(ena1);
            temp = Math.Exp(temp * 1.000597498372);
	        z=temp*z*1.003419164;
	        derLat=(Math.Atan(z)-Module.M_PI4)*2;

	        derLng=(dblLon+0.3083402183692464)*1.000597498372;


	        ena1=Math.Sin(1.042168563804743);
	        sinAlpha=Math.Sin(derLat);
	        cosAlpha=Math.Cos(1.042168563804743);
	        costAlpha=Math.Cos( derLat);
        	
	        a=0.7422081354324841 - derLng;

	        //  VZOREC PRO NEJKR.DELKU
	        temp = (costAlpha*cosAlpha)*( Math.Cos(a))+ sinAlpha*ena1;
            // Near the oblique pole, temp reaches 1, root becomes 0 and the division gives
            // infinity or NaN.
            root = Math.Sqrt(1.0 - (temp * temp));
            lat = Math.Atan(temp / root);
	        
	        
	        //  VZOREC PRO AZIMUT
            temp = (Math.Sin(a) * costAlpha) / root;
	        lng=Math.Atan(temp / Math.Sqrt(1.0 - temp * temp));
	        alpha=Math.Sin(1.3700834628155487)*lng;

	            
	        //  SOURADNICE S-JTSK VYJADRENE KVULI ZOBECNITELNOSTI V POLARNICH SOURADNICICH
            temp = Math.Log(Math.Tan(1.4704398948052226));
            z = Math.Exp(temp * Math.Sin(1.3700834628155487)) * 1.2980390046e+06;
	        temp=Math.Log(Math.Tan(lat*0.5+Module.M_PI4));
	        temp=Math.Exp(temp*Math.Sin(1.3700834628155487));
	        z=z/temp;

	        //  PREVOD POLARNICH SOURADNIC NA ROVINNE SOURADNICE JTSK
	        *dblNorthing=-(Math.Cos(alpha)*z);
	        *dblEasting=-(Math.Sin(alpha)*z);
        }


        /// <summary>
        /// Inverse of m_KrovakFLXY, with radians out. The inputs are negated back first. A northing
        /// of 0 divides by zero in the Atan, and a point at the grid origin (z = 0) makes the Log
        /// infinite.
        /// </summary>
        private unsafe void m_KrovakXYFL(double dblNorthing, double dblEasting, double *dblLat, double *dblLon)
        {
            double    delat1, derKNlng, tisgama, pom, kgama;
            double    kgi, derDN, r, tu, delat, l, te, th, u, z, temp;

	        dblNorthing=-dblNorthing;
	        dblEasting=-dblEasting;
    
	        z = Math.Sqrt( dblNorthing*dblNorthing + dblEasting*dblEasting);
	        derKNlng=Math.Atan(dblEasting/dblNorthing);
	        kgi=Math.Tan(1.4704398948052226);
	
            pom = Math.Log( 1.2980390046e+06/ z);
	        pom = Math.Exp(pom * 1.0204865693310534) * kgi;
	        l = Math.Atan(pom)* 2.0 - Module.M_PI2;

            delat1 = derKNlng / Math.Sin(1.3700834628155487);
	
            kgama=Math.Cos(0.5286277629901536);
            pom=Math.Sin(l);
            tisgama=Math.Sin(0.5286277629901536);
            th = Math.Cos(l);
            r = pom*kgama-(Math.Cos(delat1)*(th*tisgama));
                
            temp=r/ Math.Sqrt(1 - r*r);
            te=Math.Atan(temp);

	        u=Math.Cos(l);
	        temp=Math.Sin(delat1);
	        th = Math.Cos(te);
            tu = temp*u / th;
            delat=tu/ Math.Sqrt(1 - tu * tu);

	        // The latitude comes from a polynomial in derDN, not a closed form. Because of that,
	        // round trips through both methods agree only to the accuracy of the polynomial.
	        derDN=(te*Module.M_180_PI-49.45995729166666666660)*0.36;

	        *dblLon=(0.7422081354324840666660 - Math.Atan(delat))/1.0005974983-0.3083402183692463898457;
            *dblLat=((derDN*10014.16023 - derDN*2.4130973*derDN + derDN*0.0128873*derDN*derDN + derDN*0.0025186*derDN*derDN*derDN - derDN*2.5e-06*derDN*derDN*derDN*derDN)/3600.0+49.5)/Module.M_180_PI;
        }

        // Grid algorithms (gtGrid.algorithm, gtCustomGrid's algorithm); 3 is a new custom grid's.
        private const short ALG_LAMBERT = 1;
        private const short ALG_KROVAK = 2;
        private const short ALG_TRANSVERSE_MERCATOR = 3;
        private const short ALG_NZMG = 4;

        /// <summary>
        /// Ellipsoids, two values each: semi-major axis in metres, inverse flattening.
        /// </summary>
        private static readonly double[] s_ellipsoids =
        {
            6378137.0, 298.257223563,       // 0 WGS 84
            6378137.0, 298.257222101,       // 1 GRS 80
            6377563.396, 299.3249646,       // 2 Airy 1830
            6377397.155, 299.1528128,       // 3 Bessel 1841
            6377340.189, 299.3249646,       // 4 Airy modified 1849
            6378388.0, 297.0,               // 5 International 1924
            6378135.0, 298.26,              // 6 WGS 72
            6378160.0, 298.25,              // 7 Australian National
            6378249.2, 293.466021293627,    // 8 Clarke 1880 (IGN)
            6378206.4, 294.9786982,         // 9 Clarke 1866
            6377492.018, 299.1528128,       // 10 Bessel modified (NGO 1948)
        };

        /// <summary>
        /// Datums 1 to 27 (datumInx; 28 is the custom datum), eight values each: ellipsoid row, then
        /// the published 7-parameter shift to WGS 84 (EPSG, position vector convention): dx, dy, dz
        /// in metres, rx, ry, rz in arc seconds, scale in parts per million.
        /// </summary>
        private static readonly double[] s_datums =
        {
            0, 0, 0, 0, 0, 0, 0, 0,                                                 // 1 WGS 84
            1, 0, 0, 0, 0, 0, 0, 0,                                                 // 2 ETRS 89
            2, 446.448, -125.157, 542.06, 0.15, 0.247, 0.842, -20.489,              // 3 OSGB 36
            3, 674.374, 15.056, 405.346, 0, 0, 0, 0,                                // 4 CH 1903+
            3, 414.1, 41.3, 603.1, -0.855, 2.141, -7.023, 0,                        // 5 RT 90
            4, 482.5, -130.6, 564.6, -1.042, -0.214, -0.631, 8.15,                  // 6 Ireland 1965
            5, -96.062, -82.428, -121.753, 4.801, 0.345, -1.376, 1.496,             // 7 Finland Hayford (KKJ)
            5, -189.681, 18.3463, -42.7695, -0.33746, -3.09264, 2.53861, 0.4598,    // 8 LUREF
            6, 0, 0, 4.5, 0, 0, 0.554, 0.2263,                                      // 9 WGS 72
            7, -117.763, -51.51, 139.061, 0.292, 0.443, 0.277, -0.191,              // 10 AGD 84
            1, 0, 0, 0, 0, 0, 0, 0,                                                 // 11 GDA 94
            3, 577.326, 90.129, 463.919, 5.137, 1.474, 5.297, 2.4232,               // 12 MGI
            5, 59.47, -5.04, 187.44, 0.47, -0.1, 1.024, -4.5993,                    // 13 NZGD 49
            1, 0, 0, 0, 0, 0, 0, 0,                                                 // 14 NZGD 2000
            8, -168, -60, 320, 0, 0, 0, 0,                                          // 15 NTF
            5, -106.8686, 52.2978, -103.7239, 0.3366, -0.457, 1.8422, -1.2747,      // 16 BD 72
            5, -87, -98, -121, 0, 0, 0, 0,                                          // 17 ED 50
            3, 598.1, 73.7, 418.2, 0.202, 0.045, -2.455, 6.7,                       // 18 DHDN Rauenberg
            1, 0, 0, 0, 0, 0, 0, 0,                                                 // 19 NAD 83
            9, -5, 135, 172, 0, 0, 0, 0,                                            // 20 NAD 27 Alaska
            9, -9, 161, 179, 0, 0, 0, 0,                                            // 21 NAD 27 US east
            9, -8, 160, 176, 0, 0, 0, 0,                                            // 22 NAD 27 CONUS
            9, -8, 159, 175, 0, 0, 0, 0,                                            // 23 NAD 27 US west
            3, 565.417, 50.3319, 465.552, -0.398957, 0.343988, -1.8774, 4.0725,     // 24 Amersfoort
            5, -104.1, -49.1, -9.9, 0.971, -2.917, 0.714, -11.68,                   // 25 Rome 1940
            10, 278.3, 93, 474.5, 7.889, 0.05, -6.61, 6.21,                         // 26 NGO 1948
            5, -81.1, -89.4, -115.8, 0, 0, 0, 0,                                    // 27 ED 50 Denmark
        };

        /// <summary>
        /// Latitude and longitude (radians, datum datumInx) to easting, northing and zone in grid
        /// gridInx. A grid or datum with no parameters sets the error and leaves them as they were.
        /// </summary>
        public unsafe void CalcGrid()
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            double lat = latitude, lon = longitude, h = altitude, n, e;
            short zone = fixed_utm_zone;
            if (zone == 0)
            {
                zone = (short)(Math.Floor((m_wrap(lon) + Math.PI) / (Math.PI / 30.0)) + 1);
                if (zone > 60) { zone = 60; }
            }
            gtGrid grid;
            gtEllipsoid ellipsoid;
            gtDatum datum;
            if (!m_grid_datum(zone, lat < 0.0, &grid, &ellipsoid, &datum)) { return; }
            if (grid.datum_inx != 0 && !m_change_datum(&ellipsoid, &datum, true, &lat, &lon, &h)) { return; }
            if (!m_project(&grid, &ellipsoid, lat, lon, &n, &e)) { return; }
            easting = e;
            northing = n;
            zoneNum = gridInx == 1 ? zone : (short)0;
            zone_band = gridInx == 1 ? (sbyte)"CDEFGHJKLMNPQRSTUVWX"[Math.Min(19, Math.Max(0, (int)Math.Floor((lat * 180.0 / Math.PI + 80.0) / 8.0)))] : (sbyte)0;
        }

        /// <summary>
        /// The inverse of CalcGrid: easting and northing in grid gridInx, zone zoneNum (or the fixed
        /// UTM zone), to latitude and longitude in datum datumInx. UTM takes the southern false
        /// northing for a southern latitude band, or without a band while the last latitude is south.
        /// </summary>
        public unsafe void CalcLongLat()
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            double lat, lon, h = altitude;
            gtGrid grid;
            gtEllipsoid ellipsoid;
            gtDatum datum;
            if (!m_grid_datum(fixed_utm_zone != 0 ? fixed_utm_zone : zoneNum, zone_band != 0 ? zone_band < 'N' : latitude < 0.0, &grid, &ellipsoid, &datum)) { return; }
            if (!m_unproject(&grid, &ellipsoid, northing, easting, &lat, &lon)) { return; }
            if (grid.datum_inx != 0 && !m_change_datum(&ellipsoid, &datum, false, &lat, &lon, &h)) { return; }
            latitude = lat;
            longitude = lon;
        }

        /// <summary>
        /// Puts the position on datum inx (28: the custom datum given), converting latitude,
        /// longitude and ellipsoid height when convert is set. A datum with no parameters sets
        /// the error and changes nothing.
        /// </summary>
        public unsafe void ChangeDatum(short inx, gtCustomDatum custom, bool convert)
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            gtEllipsoid e_from, e_to;
            gtDatum d_from, d_to;
            if ((convert && !m_get_datum(datumInx, m_custom_datum, &e_from, &d_from)) || !m_get_datum(inx, custom, &e_to, &d_to))
            {
                m_set_err(10003, Module.ERRMSG_UNKNOWN_DATUM);
                return;
            }
            if (convert)
            {
                double lat = latitude, lon = longitude, h = altitude;
                m_shift(&e_from, &d_from, &e_to, &d_to, &lat, &lon, &h);
                latitude = lat;
                longitude = lon;
                altitude = h;
            }
            if (inx == 28) { SetCustomDatum(custom); } else { datumInx = inx; }
        }

        /// <summary>
        /// Selects grid inx: 0 (none), 1 (UTM) or 52 (the custom grid); the zone is found anew.
        /// Other grids have no parameters here: the error is set and nothing changes.
        /// </summary>
        public void SetGrid(short inx)
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            if (inx != 0 && inx != 1 && inx != 52)
            {
                unsafe { m_set_err(10003, Module.ERRMSG_UNKNOWN_GRID); }
                return;
            }
            gridInx = inx;
            zoneNum = 0;
            fixed_utm_zone = 0;
            zone_band = 0;
        }

        /// <summary>
        /// The zone number as a string, with its latitude band for UTM ("56H"; "0" for a grid without
        /// zones). The string is kept until the zone changes; each call adds a reference the caller
        /// must release.
        /// </summary>
        public gtString GetZoneStr()
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            sbyte band = gridInx == 1 ? zone_band : (sbyte)0;
            if (m_zone_str == null || m_last_zone_num != zoneNum || m_last_zone_band != band)
            {
                if (m_zone_str != null && !Environment.HasShutdownStarted && m_zone_str.ReleaseObject() == 0) { m_zone_str.__dtor(); }
                m_zone_str = new gtString(band != 0 ? zoneNum.ToString() + (char)band : zoneNum.ToString());
                m_last_zone_num = zoneNum;
                m_last_zone_band = band;
            }
            m_zone_str.AddReference();
            return m_zone_str;
        }

        /// <summary>
        /// Index of a State Plane (NAD 27) zone in the zone table, -1 when not listed. No zone
        /// table ships with the library, so no zone is listed.
        /// </summary>
        public short GetSpcs27Inx(short zone)
        {
            return -1;
        }

        /// <summary>
        /// As GetSpcs27Inx, for State Plane NAD 83 zones.
        /// </summary>
        public short GetSpcs83Inx(short zone)
        {
            return -1;
        }

        private double m_wrap(double v)
        {
            if (v > Math.PI) { v -= 2.0 * Math.PI; } else if (v < -Math.PI) { v += 2.0 * Math.PI; }
            return v;
        }

        /// <summary>
        /// Fills the ellipsoid and the shift to WGS 84 of datum inx (28: from custom); false when
        /// the datum has no parameters.
        /// </summary>
        private unsafe bool m_get_datum(short inx, gtCustomDatum custom, gtEllipsoid *ellipsoid, gtDatum *datum)
        {
            if (inx == 28)
            {
                if (custom == null) { return false; }
                m_from_custom_datum(custom, ellipsoid, datum);
                return ellipsoid->semi_major_axis > 0.0;
            }
            if (inx < 1 || inx * 8 > s_datums.Length) { return false; }
            int r = (inx - 1) * 8, el = (int)s_datums[r] * 2;
            double f = 1.0 / s_ellipsoids[el + 1];
            ellipsoid->semi_major_axis = s_ellipsoids[el];
            ellipsoid->e2 = f * (2.0 - f);
            datum->delta_x = s_datums[r + 1];
            datum->delta_y = s_datums[r + 2];
            datum->delta_z = s_datums[r + 3];
            datum->rot_x = s_datums[r + 4] * Module.SECS_TO_RADS;
            datum->rot_y = s_datums[r + 5] * Module.SECS_TO_RADS;
            datum->rot_z = s_datums[r + 6] * Module.SECS_TO_RADS;
            datum->scale = s_datums[r + 7];
            datum->transformable = true;
            return true;
        }

        /// <summary>
        /// Fills grid gridInx (UTM in the zone given) and the ellipsoid and datum it is drawn on. Sets
        /// the error and gives false for a grid or datum with no parameters.
        /// </summary>
        private unsafe bool m_grid_datum(short zone, bool south, gtGrid *grid, gtEllipsoid *ellipsoid, gtDatum *datum)
        {
            if (gridInx == 1)
            {
                if (zone < 1 || zone > 60)
                {
                    m_set_err(10003, Module.ERRMSG_INVALID_ZONE);
                    return false;
                }
                // UTM, drawn on the position's own datum (datum_inx 0).
                grid->algorithm = ALG_TRANSVERSE_MERCATOR;
                grid->datum_inx = 0;
                grid->false_easting = 500000.0;
                grid->false_northing = south ? 10000000.0 : 0.0;
                grid->longitude_of_origin = (zone * 6 - 183) * Module.DEGS_TO_RADS;
                grid->latitude_of_origin = 0.0;
                grid->latitude_sp1 = 0.0;
                grid->latitude_sp2 = 0.0;
                grid->scale_factor = 0.9996;
            }
            else if (gridInx == 52 && m_custom_grid != null)
            {
                m_from_custom_grid(m_custom_grid, grid);
            }
            else
            {
                m_set_err(10003, Module.ERRMSG_UNKNOWN_GRID);
                return false;
            }
            if (grid->datum_inx == 0)
            {
                if (m_get_datum(datumInx, m_custom_datum, ellipsoid, datum)) { return true; }
                m_set_err(10003, Module.ERRMSG_UNKNOWN_DATUM);
                return false;
            }
            gtCustomDatum custom = grid->datum_inx == 28 ? m_custom_grid.GetCustomDatum() : null;
            bool r = m_get_datum(grid->datum_inx, custom, ellipsoid, datum);
            if (custom != null && !Environment.HasShutdownStarted && custom.ReleaseObject() == 0) { custom.__dtor(); }
            if (!r) { m_set_err(10003, Module.ERRMSG_UNKNOWN_DATUM); }
            return r;
        }

        /// <summary>
        /// Moves a point from the position's datum to the grid's datum (to_grid) or back.
        /// </summary>
        private unsafe bool m_change_datum(gtEllipsoid *e_grid, gtDatum *d_grid, bool to_grid, double *lat, double *lon, double *h)
        {
            gtEllipsoid e_pos;
            gtDatum d_pos;
            if (!m_get_datum(datumInx, m_custom_datum, &e_pos, &d_pos))
            {
                m_set_err(10003, Module.ERRMSG_UNKNOWN_DATUM);
                return false;
            }
            if (to_grid) { m_shift(&e_pos, &d_pos, e_grid, d_grid, lat, lon, h); }
            else { m_shift(e_grid, d_grid, &e_pos, &d_pos, lat, lon, h); }
            return true;
        }

        /// <summary>
        /// Moves latitude, longitude (radians) and ellipsoid height from one datum to another
        /// through geocentric coordinates: the first datum's 7 parameters take the point to WGS 84
        /// (position vector), the second's are undone (transposed rotation) to leave it. A datum
        /// that is not transformable takes its ellipsoid only.
        /// </summary>
        private unsafe void m_shift(gtEllipsoid *e_from, gtDatum *d_from, gtEllipsoid *e_to, gtDatum *d_to, double *lat, double *lon, double *h)
        {
            double s = Math.Sin(*lat), c = Math.Cos(*lat);
            double nu = e_from->semi_major_axis / Math.Sqrt(1.0 - e_from->e2 * s * s);
            double x = (nu + *h) * c * Math.Cos(*lon), y = (nu + *h) * c * Math.Sin(*lon), z = (nu * (1.0 - e_from->e2) + *h) * s;
            double x1, y1, z1, k;
            if (d_from->transformable)
            {
                k = 1.0 + d_from->scale * 1.0e-6;
                x1 = d_from->delta_x + k * (x - d_from->rot_z * y + d_from->rot_y * z);
                y1 = d_from->delta_y + k * (d_from->rot_z * x + y - d_from->rot_x * z);
                z1 = d_from->delta_z + k * (-d_from->rot_y * x + d_from->rot_x * y + z);
                x = x1; y = y1; z = z1;
            }
            if (d_to->transformable)
            {
                k = 1.0 + d_to->scale * 1.0e-6;
                x1 = (x - d_to->delta_x) / k;
                y1 = (y - d_to->delta_y) / k;
                z1 = (z - d_to->delta_z) / k;
                x = x1 + d_to->rot_z * y1 - d_to->rot_y * z1;
                y = -d_to->rot_z * x1 + y1 + d_to->rot_x * z1;
                z = d_to->rot_y * x1 - d_to->rot_x * y1 + z1;
            }
            double a = e_to->semi_major_axis, e2 = e_to->e2, p = Math.Sqrt(x * x + y * y);
            double phi = Math.Atan2(z, p * (1.0 - e2));
            for (int i = 0; i < 10; i++)
            {
                s = Math.Sin(phi);
                phi = Math.Atan2(z + e2 * a / Math.Sqrt(1.0 - e2 * s * s) * s, p);
            }
            s = Math.Sin(phi);
            *lat = phi;
            *lon = Math.Atan2(y, x);
            *h = p / Math.Cos(phi) - a / Math.Sqrt(1.0 - e2 * s * s);
        }

        /// <summary>
        /// Lambert conformal conic constants: the cone constant n, a * F * scale and rho at the
        /// origin; one standard parallel (sp1 = sp2) makes a tangent cone.
        /// </summary>
        private unsafe void m_lambert_const(gtGrid *grid, gtEllipsoid *ellipsoid, double *n, double *af, double *rho0)
        {
            double e = Math.Sqrt(ellipsoid->e2);
            double m1 = m_lambert_m(grid->latitude_sp1, ellipsoid->e2), t1 = m_lambert_t(grid->latitude_sp1, e);
            *n = grid->latitude_sp1 == grid->latitude_sp2 ? Math.Sin(grid->latitude_sp1)
                : (Math.Log(m1) - Math.Log(m_lambert_m(grid->latitude_sp2, ellipsoid->e2))) / (Math.Log(t1) - Math.Log(m_lambert_t(grid->latitude_sp2, e)));
            *af = ellipsoid->semi_major_axis * grid->scale_factor * m1 / (*n * Math.Pow(t1, *n));
            *rho0 = *af * Math.Pow(m_lambert_t(grid->latitude_of_origin, e), *n);
        }

        /// <summary>
        /// Projects latitude and longitude (radians, on the grid's ellipsoid) to northing and easting
        /// with the grid's algorithm; an unknown algorithm sets the error.
        /// </summary>
        private unsafe bool m_project(gtGrid *grid, gtEllipsoid *ellipsoid, double lat, double lon, double *n, double *e)
        {
            double a = ellipsoid->semi_major_axis, e2 = ellipsoid->e2, k0 = grid->scale_factor;
            double dlon = m_wrap(lon - grid->longitude_of_origin);
            switch (grid->algorithm)
            {
                case ALG_TRANSVERSE_MERCATOR:
                {
                    double ep2 = e2 / (1.0 - e2), s = Math.Sin(lat), c = Math.Cos(lat);
                    double nu = a / Math.Sqrt(1.0 - e2 * s * s), t = s * s / (c * c), cc = ep2 * c * c, aa = dlon * c;
                    double a2 = aa * aa;
                    *e = grid->false_easting + k0 * nu * aa * (1.0 + a2 * ((1.0 - t + cc) / 6.0 + a2 * (5.0 - 18.0 * t + t * t + 72.0 * cc - 58.0 * ep2) / 120.0));
                    *n = grid->false_northing + k0 * (m_transverse_M(lat, e2, a) - m_transverse_M(grid->latitude_of_origin, e2, a)
                        + nu * s / c * a2 * (0.5 + a2 * ((5.0 - t + 9.0 * cc + 4.0 * cc * cc) / 24.0 + a2 * (61.0 - 58.0 * t + t * t + 600.0 * cc - 330.0 * ep2) / 720.0)));
                    return true;
                }
                case ALG_LAMBERT:
                {
                    double nn, af, rho0;
                    m_lambert_const(grid, ellipsoid, &nn, &af, &rho0);
                    double rho = af * Math.Pow(m_lambert_t(lat, Math.Sqrt(e2)), nn);
                    *e = grid->false_easting + rho * Math.Sin(nn * dlon);
                    *n = grid->false_northing + rho0 - rho * Math.Cos(nn * dlon);
                    return true;
                }
                case ALG_KROVAK:
                    m_KrovakFLXY(lat, lon, n, e);
                    *n += grid->false_northing;
                    *e += grid->false_easting;
                    return true;
                case ALG_NZMG:
                    gtNzmg.GeodToNzmg(lat, lon, n, e);
                    return true;
            }
            m_set_err(10003, Module.ERRMSG_UNKNOWN_GRID);
            return false;
        }

        /// <summary>
        /// The inverse of m_project: northing and easting to latitude and longitude in radians.
        /// </summary>
        private unsafe bool m_unproject(gtGrid *grid, gtEllipsoid *ellipsoid, double n, double e, double *lat, double *lon)
        {
            double a = ellipsoid->semi_major_axis, e2 = ellipsoid->e2, k0 = grid->scale_factor;
            double x = e - grid->false_easting, y = n - grid->false_northing;
            switch (grid->algorithm)
            {
                case ALG_TRANSVERSE_MERCATOR:
                {
                    // Footpoint latitude: the meridian arc m_transverse_M solved by Newton steps.
                    double m = m_transverse_M(grid->latitude_of_origin, e2, a) + y / k0, phi = m / a, s, c;
                    for (int i = 0; i < 10; i++)
                    {
                        s = Math.Sin(phi);
                        phi += (m - m_transverse_M(phi, e2, a)) * Math.Pow(1.0 - e2 * s * s, 1.5) / (a * (1.0 - e2));
                    }
                    s = Math.Sin(phi);
                    c = Math.Cos(phi);
                    double ep2 = e2 / (1.0 - e2), w = 1.0 - e2 * s * s, nu = a / Math.Sqrt(w), rho = a * (1.0 - e2) / (w * Math.Sqrt(w));
                    double t = s * s / (c * c), cc = ep2 * c * c, d = x / (nu * k0), d2 = d * d;
                    *lat = phi - nu * s / c / rho * d2 * (0.5 - d2 * ((5.0 + 3.0 * t + 10.0 * cc - 4.0 * cc * cc - 9.0 * ep2) / 24.0
                        - d2 * (61.0 + 90.0 * t + 298.0 * cc + 45.0 * t * t - 252.0 * ep2 - 3.0 * cc * cc) / 720.0));
                    *lon = grid->longitude_of_origin + d * (1.0 - d2 * ((1.0 + 2.0 * t + cc) / 6.0 - d2 * (5.0 - 2.0 * cc + 28.0 * t - 3.0 * cc * cc + 8.0 * ep2 + 24.0 * t * t) / 120.0)) / c;
                    return true;
                }
                case ALG_LAMBERT:
                {
                    double nn, af, rho0, es = Math.Sqrt(e2);
                    m_lambert_const(grid, ellipsoid, &nn, &af, &rho0);
                    double sg = nn < 0.0 ? -1.0 : 1.0;
                    double rho = sg * Math.Sqrt(x * x + (rho0 - y) * (rho0 - y));
                    double t = Math.Pow(rho / af, 1.0 / nn), phi = Module.M_PI2 - 2.0 * Math.Atan(t), s;
                    for (int i = 0; i < 10; i++)
                    {
                        s = Math.Sin(phi);
                        phi = Module.M_PI2 - 2.0 * Math.Atan(t * Math.Pow((1.0 - es * s) / (1.0 + es * s), es * 0.5));
                    }
                    *lat = phi;
                    *lon = Math.Atan2(sg * x, sg * (rho0 - y)) / nn + grid->longitude_of_origin;
                    return true;
                }
                case ALG_KROVAK:
                    m_KrovakXYFL(y, x, lat, lon);
                    return true;
                case ALG_NZMG:
                    gtNzmg.NzmgToGeod(n, e, lat, lon);
                    return true;
            }
            m_set_err(10003, Module.ERRMSG_UNKNOWN_GRID);
            return false;
        }
    }
}
