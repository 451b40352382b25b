/*
 * Constructs custom grids, compares two of them, and converts origin and standard-parallel
 * latitudes between decimal degrees and the radians they are stored in. A new grid starts on the
 * custom datum with a fresh gtCustomDatum, transverse Mercator (algorithm 3) and unit scale, while
 * the copy constructor clones every field and the datum object. Compare checks the projection
 * parameters first and only then the datum, either by index or, for the custom index, through the
 * datum's own Compare.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MapLibNET
{
	partial class gtCustomGrid : gtObject
    {

        /// <summary>
        /// If any assignment throws, ctor_completed stays false and the finally block calls __dtor
        /// before the exception leaves.
        /// </summary>
        public gtCustomGrid() //constructor
        {
            bool ctor_completed = false;
            try
            {
                // 28 is the index that means "use the custom datum held here"; SetCustomDatum sets
                // it back to 28.
                m_datum_inx = 28;
                m_custom_datum = new gtCustomDatum();
                // 3 is ALG_TRANSVERSE_MERCATOR in gtDatumCalc.
                m_algorithm = 3;
                m_false_easting = 0.0;
                m_false_northing = 0.0;
                m_longitude_of_origin = 0.0;
                m_latitude_of_origin = 0.0;
                // The scale starts at 1.0 rather than 0 because m_project multiplies the easting
                // and northing offsets by it, and 0 would collapse every point onto the false
                // origin.
                m_scale_factor = 1.0;
                m_latitude_sp1 = 0.0;
                m_latitude_sp2 = 0.0;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed) { this.__dtor(); }
            }
        }


        public gtCustomGrid(gtCustomGrid a) //copy constructor
        { 
            bool ctor_completed = false;
            try
            {
                // A null source throws here, before any field is set, and the finally block then
                // runs __dtor.
                m_datum_inx = a.m_datum_inx;

                gtCustomDatum tmpCustomDatum = a.m_custom_datum;
                // Deep-copies the datum, so the copy and the source never share one datum object.
                m_custom_datum = tmpCustomDatum != null ? new gtCustomDatum(tmpCustomDatum) : null;
                
                m_algorithm = a.m_algorithm;
                m_false_easting = a.m_false_easting;
                m_false_northing = a.m_false_northing;
                m_longitude_of_origin = a.m_longitude_of_origin;
                m_latitude_of_origin = a.m_latitude_of_origin;
                m_scale_factor = a.m_scale_factor;
                m_latitude_sp1 = a.m_latitude_sp1;
                m_latitude_sp2 = a.m_latitude_sp2;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed) { this.__dtor(); }
            }
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Compare(gtCustomGrid v)
        {
            // Errors from earlier calls are cleared on entry, as in the other accessors, and a
            // false result sets no error.
            if (m_err_num != 0) { m_clear_err0(); }

            gtCustomDatum tmpCustomDatum;
            bool bRtn = false;

            // Doubles are compared with ==, so values that differ only by rounding, such as a
            // latitude set in degrees on one grid and in radians on the other, compare unequal,
            // and a NaN field makes the result false.
            if (v != null
                && m_algorithm == v.m_algorithm
                && m_false_easting == v.m_false_easting
                && m_false_northing == v.m_false_northing
                && m_longitude_of_origin == v.m_longitude_of_origin
                && m_latitude_of_origin == v.m_latitude_of_origin
                && m_scale_factor == v.m_scale_factor
                && m_latitude_sp1 == v.m_latitude_sp1
                && m_latitude_sp2 == v.m_latitude_sp2)
            {
                short inx = m_datum_inx;
                // Only in the custom-datum case are the datum parameters compared. With any other
                // index the indices alone must match. If this grid holds no custom datum, the
                // result is false.
                if (inx == 28)
                {
                    if (m_custom_datum != null)
                    {
                        // GetCustomDatum adds a reference, which is released right after the
                        // comparison so the other grid's count is left unchanged.
                        tmpCustomDatum = v.GetCustomDatum();
                        bRtn = m_custom_datum.Compare(tmpCustomDatum);

                        if (tmpCustomDatum != null && !Environment.HasShutdownStarted
                            && tmpCustomDatum.ReleaseObject() == 0)
                        {
                            tmpCustomDatum.__dtor();
                        }
                    }
                }
                else
                {
                    bRtn = inx == v.m_datum_inx;
                }                                          
            }
            return bRtn;
        }


        public double GetLongitudeOfOriginDecDeg()
        {
            // Each DecDeg getter converts the stored radians on every call, so no degree value is
            // cached and a change made through the radian setters shows up at once.
            if (m_err_num != 0) { this.m_clear_err0(); }
            // Radians to degrees; for example pi/2 gives 90.0.
            return m_longitude_of_origin * 180.0 / Module.M_PI;
        }


        public double GetLatitudeOfOriginDecDeg()
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            return m_latitude_of_origin * 180.0 / Module.M_PI;
        }


        public void SetLatitudeOfOriginDecDeg(double v)
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            // This converts degrees to radians, so 45 stores about 0.785398.
            m_latitude_of_origin = v * Module.M_PI / 180.0;
        }


        public double GetLatitudeSP1DecDeg()
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            return m_latitude_sp1 * 180.0 / Module.M_PI;
        }


        public double GetLatitudeSP2DecDeg()
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            return m_latitude_sp2 * 180.0 / Module.M_PI;
        }


        public void SetLatitudeSP1DecDeg(double v)
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            // Stored in radians for m_lambert_const in gtDatumCalc, which only the Lambert
            // algorithm uses.
            m_latitude_sp1 = v * Module.M_PI / 180.0;
        }


        public void SetLatitudeSP2DecDeg(double v)
        {
            if (m_err_num != 0) { this.m_clear_err0(); }
            m_latitude_sp2 = v * Module.M_PI / 180.0;
        }

    }
}
