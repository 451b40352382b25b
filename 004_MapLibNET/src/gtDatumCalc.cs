using System;
using System.Windows.Forms;

namespace MapLibNET
{
    partial class gtDatumCalc : gtObject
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

        private short m_siLastZone;
        private gtString m_strZone;
        private gtCustomGrid m_customGrid;
        private gtCustomDatum m_customDatum;


        // constructor
        public gtDatumCalc()
        {
            bool bInit = false;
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
                m_strZone = null;
                m_siLastZone = -1;
                m_customDatum = null;
                m_customGrid = null;
                bInit = true;
            }
            finally
            {
                if (!bInit) { this.om(); }
            }
        }

        public void CopyData(gtDatumCalc p_datum_calc)
        {
            altitude      = p_datum_calc.altitude;
            datumInx       = p_datum_calc.datumInx;
            gridInx      = p_datum_calc.gridInx;
            latitude     = p_datum_calc.latitude;
            longitude    = p_datum_calc.longitude;
            zoneNum       = p_datum_calc.zoneNum;
            northing     = p_datum_calc.northing;
            easting      = p_datum_calc.easting;
            fixed_utm_zone = p_datum_calc.fixed_utm_zone;
            m_strZone     = null;
            m_siLastZone     = -1;

            gtCustomDatum tmpCustomDatum = p_datum_calc.m_customDatum;
            // Deep copies are made so the two calculators own separate datum and grid objects. The
            // zone cache is reset, so it is recomputed for the copy.
            m_customDatum = tmpCustomDatum != null ? new gtCustomDatum(tmpCustomDatum) : null;

            gtCustomGrid tmpCustomGrid = p_datum_calc.m_customGrid;
            m_customGrid = tmpCustomGrid != null ? new gtCustomGrid(tmpCustomGrid) : null;
        }


        /// <summary>
        /// Same reference order as SetCustomDatum. Setting a grid always switches gridInx to 52,
        /// the custom-grid index, even for null.
        /// </summary>
        public void SetCustomGrid(gtCustomGrid v)
        {
            if (v != null) { v.AddReference(); }

            if (m_customGrid != null && !Environment.HasShutdownStarted)
            {
                if (m_customGrid.ReleaseObject() == 0)
                {
                    gtCustomGrid tmp = m_customGrid;
                    if (tmp != null) { tmp.op(); }
                }
                m_customGrid = null;
            }

            m_customGrid = v;
            gridInx = 52;
        }


        public void SetCustomDatum(gtCustomDatum v)
        {
            if (v != null) { v.AddReference(); }

            if (m_customDatum != null && !Environment.HasShutdownStarted)
            {
                if (m_customDatum.ReleaseObject() == 0)
                {
                    gtCustomDatum tmp = m_customDatum;
                    if (tmp != null) { tmp.oo(); }
                }
                m_customDatum = null;
            }

            m_customDatum = v;
            // 28 marks the custom datum as the active one.
            datumInx = 28;
        }


        /// <summary>
        /// Returns tan(pi/4 - lat/2) divided by ((1 - e sin lat)/(1 + e sin lat))^(e/2). Here e is
        /// the eccentricity itself, not its square. At lat = 0 the result is 1.
        /// </summary>
        private double m_lambert_t(double lat, double e)
        {
            double sin_temp;
            double t1;
            double t2  = Math.Tan(Module1.M_PI4 - lat * 0.5);
            sin_temp = Math.Sin(lat);
            double con = (1.0 - (e * sin_temp)) / (1.0 + (e * sin_temp));

            double h = Math.Pow(con, e * 0.5);
            t1 = t2 / h;
            return t1;
        }



        /// <summary>
        /// Meridian arc length from the equator to lat, as a series in e2 up to e2 cubed, scaled by
        /// the semi-major axis a. At lat = 0 it returns 0.
        /// </summary>
        private double m_transverse_M(double lat, double e2, double a)
        {

            double  n3,  n4,  n5,  n6;
            double e4 = (e2 * e2);
            double e6 = e4 * e2;
            n3 = Math.Sin(2.0 * lat);
            n4 = Math.Sin(4.0 * lat);
            n5 = e4 * 3.0;
            n6 = e6 * 45.0 * (1.0 / 1024.0);
            return (((1.0 - (e2 / 4.0) - e4 * (3.0 / 64.0) - e6 * (5.0 / 256.0)) * lat - ((e2 * 3.0 / 8.0) + n5 * (1.0 / 32.0) + n6) * n3 + ((e4 * 15.0 / 256.0) + n6) * n4 - Math.Sin(6.0 * lat) * (e6 * 35.0 / 3072.0)) * a);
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
        /// Shifts a longitude by the fixed Greenwich-to-Ferro offset in radians; m_FerroGreenwich
        /// reverses it exactly.
        /// </summary>
        private double m_GreenwichFerro(double lambdaG)
        {
	        return lambdaG + 0.3083402183692464;	// na vstupu & vystupu v rad.
        }


        private double m_FerroGreenwich(double lambdaF)
        {
	        return lambdaF - 0.3083402183692464;	  // na vstupu & vystupu v rad.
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

	        ena1=Math.Tan(dblLat*0.5+Module1.M_PI4);

            temp = Math.Log(ena1);
            temp = Math.Exp(temp * 1.000597498372);
	        z=temp*z*1.003419164;
	        derLat=(Math.Atan(z)-Module1.M_PI4)*2;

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
	        temp=Math.Log(Math.Tan(lat*0.5+Module1.M_PI4));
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
	        l = Math.Atan(pom)* 2.0 - Module1.M_PI2;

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
	        derDN=(te*Module1.M_180_PI-49.45995729166666666660)*0.36;

	        *dblLon=(0.7422081354324840666660 - Math.Atan(delat))/1.0005974983-0.3083402183692463898457;
            *dblLat=((derDN*10014.16023 - derDN*2.4130973*derDN + derDN*0.0128873*derDN*derDN + derDN*0.0025186*derDN*derDN*derDN - derDN*2.5e-06*derDN*derDN*derDN*derDN)/3600.0+49.5)/Module1.M_180_PI;
        }

        /// <summary>
        /// Destroys the object
        /// </summary>
        public void oq() { GC.SuppressFinalize(this); Finalize(); }
    }
}
