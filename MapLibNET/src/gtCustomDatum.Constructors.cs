/*
 * Builds and compares custom datum objects. Each one holds an ellipsoid (semi-major axis and
 * squared eccentricity), a seven-parameter shift (three deltas, three rotations and a scale) and a
 * transformable flag. Each constructor wraps its field setup in a flag, so a throw before the end
 * runs __dtor on the partly built object. Compare, SetE2 and GetName clear any pending error
 * before they do their work. GetName hands out the stored name object itself with one more
 * reference.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MapLibNET
{
    partial class gtCustomDatum : gtObject
    {


        public gtCustomDatum() //constructor
        {
            // ctor_completed stays false if any assignment throws, and that makes the finally
            // block call __dtor.
            bool ctor_completed = false;
            try
            {
                m_semi_major_axis = 0.0;
                m_e2 = 0.0;
                m_delta_x = 0.0;
                m_delta_y = 0.0;
                m_delta_z = 0.0;
                m_rot_x = 0.0;
                m_rot_y = 0.0;
                m_rot_z = 0.0;
                m_scale = 0.0;
                m_strName = null; 
                m_bInvFlatValid = false;
                m_bTransformable = true;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed) { __dtor(); }
            }
        }


        public gtCustomDatum(gtCustomDatum a) //copy constructor
        {
            bool ctor_completed = false;
            try
            {
                m_semi_major_axis = a.m_semi_major_axis;
                m_e2 = a.m_e2;
                m_delta_x = a.m_delta_x;
                m_delta_y = a.m_delta_y;
                m_delta_z = a.m_delta_z;
                m_rot_x = a.m_rot_x;
                m_rot_y = a.m_rot_y;
                m_rot_z = a.m_rot_z;
                m_scale = a.m_scale;
                // GetName adds a reference, so the copy shares the source's name object and holds
                // its own reference to it. A source with no name leaves the copy's name null.
                m_strName = a.GetName();
                // The inverse flattening is copied together with its valid flag. The default
                // constructor only clears the flag and leaves this value unset.
                m_dInverseFlattening = a.m_dInverseFlattening;
                m_bInvFlatValid = a.m_bInvFlatValid;
                m_bTransformable = a.m_bTransformable;
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed) { __dtor(); }
            }
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool Compare(gtCustomDatum v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }

            // Equality is exact, field by field. The name and the inverse flattening are not
            // compared, so two datums with different names but equal parameters compare equal. A
            // null argument gives false.
            if (v != null
                && m_semi_major_axis == v.m_semi_major_axis
                && m_e2 == v.m_e2
                && m_delta_x == v.m_delta_x
                && m_delta_y == v.m_delta_y
                && m_delta_z == v.m_delta_z
                && m_rot_x == v.m_rot_x
                && m_rot_y == v.m_rot_y
                && m_rot_z == v.m_rot_z
                && m_scale == v.m_scale
                && m_bTransformable == v.m_bTransformable)
            {
                return (true);
            }

            return (false);
        }


        public void SetE2(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            double abs_e2;
            // Only the magnitude is kept. Both -0.0067 and 0.0067 set m_e2 to 0.0067.
            if (v < 0.0)
            {
                abs_e2 = -v;
            }
            else
            {
                abs_e2 = v;
            }
            m_e2 = (abs_e2);
        }


        /// <summary>
        /// The name gains a reference for the caller, who releases it; null when no name is set.
        /// </summary>
        public gtString GetName()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (m_strName != null) { m_strName.AddReference(); }
            return (m_strName);
        }
    }
}
