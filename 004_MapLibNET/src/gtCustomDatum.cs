using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MapLibNET
{
    partial class gtCustomDatum : gtObject
    {

        private double m_semi_major_axis;
        private double m_e2;
        private double m_delta_x;
        private double m_delta_y;
        private double m_delta_z;
        private double m_rot_x;
        private double m_rot_y;
        private double m_rot_z;
        private double m_scale;
        private gtString m_strName;
        private double m_dInverseFlattening;
        private bool m_bInvFlatValid;
        private bool m_bTransformable;

        public gtCustomDatum() //constructor
        {
            bool bInit = false;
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
                bInit = true;
            }
            finally
            {
                if (!bInit) { om(); }
            }
        }


        public gtCustomDatum(gtCustomDatum a) //copy constructor
        {
            bool bInit = false;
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
                m_strName = a.GetName();
                m_dInverseFlattening = a.m_dInverseFlattening;
                m_bInvFlatValid = a.m_bInvFlatValid;
                m_bTransformable = a.m_bTransformable;
                bInit = true;
            }
            finally
            {
                if (!bInit) { om(); }
            }
        }


        /// <summary>
        /// Compares every parameter except the name and the cached inverse flattening.
        /// Floating-point values must match exactly, so a value that went through a radian/second
        /// round trip can differ by rounding.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Compare(gtCustomDatum v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }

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


        public double GetSemiMajorAxis()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_semi_major_axis);
        }


        public void SetSemiMajorAxis(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_semi_major_axis = (v);
        }


        public double GetE2()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_e2);
        }


        /// <summary>
        /// Stores the absolute value, so a negative eccentricity squared is read back positive; for
        /// example -0.006694 becomes 0.006694.
        /// </summary>
        public void SetE2(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            double dbl;
            if (v < 0.0)
            {
                dbl = -v;
            }
            else
            {
                dbl = v;
            }
            m_e2 = (dbl);
        }


        public double GetDeltaX()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_delta_x);
        }


        public double GetDeltaY()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_delta_y);
        }


        public double GetDeltaZ()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_delta_z);
        }


        public void SetDeltaX(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_delta_x = (v);
        }


        public void SetDeltaY(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_delta_y = (v);
        }


        public void SetDeltaZ(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_delta_z = (v);
        }


        public double GetRotXRads()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_rot_x);
        }


        public double GetRotYRads()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_rot_y);
        }


        public double GetRotZRads()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_rot_z);
        }


        public void SetRotXRads(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_rot_x = (v);
        }


        public void SetRotYRads(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_rot_y = (v);
        }


        public void SetRotZRads(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_rot_z = (v);
        }


        public double GetRotXSeconds()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            // One radian is 648000/pi arc-seconds (180 degrees times 3600); for example, pi/648000
            // radians gives back 1.0 second.
            return (m_rot_x * 648000.0 / Module1.M_PI);
        }


        public double GetRotYSeconds()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_rot_y * 648000.0 / Module1.M_PI);
        }


        public double GetRotZSeconds()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_rot_z * 648000.0 / Module1.M_PI);
        }


        public void SetRotXSeconds(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_rot_x = (v * Module1.M_PI / 648000.0);
        }


        public void SetRotYSeconds(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_rot_y = (v * Module1.M_PI / 648000.0);
        }


        public void SetRotZSeconds(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_rot_z = (v * Module1.M_PI / 648000.0);
        }


        public double GetScaleFactor()
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            return (m_scale);
        }


        public void SetScaleFactor(double v)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            m_scale = (v);
        }


        /// <summary>
        /// Takes the new reference before releasing the old one, so setting the same name again
        /// cannot free it in between. During process shutdown the old name is left alone and only
        /// overwritten.
        /// </summary>
        public void SetName(gtString name)
        {
            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            if (name != null) { name.AddReference(); }

            if (m_strName != null && !Environment.HasShutdownStarted)
            {
                if (m_strName.ReleaseObject() == 0)
                {
                    gtString tmp = m_strName;
                    if (tmp != null) { tmp.ow(); }
                }
                m_strName = (null);
            }

            m_strName = (name);
        }


        /// <summary>
        /// Any non-zero e2 overrides the cached value: 1/f = 1/(1 - sqrt(1 - e2)). For example e2 =
        /// 0.00669438 gives about 298.257. With e2 = 0 the cached value is returned if it is valid,
        /// otherwise 0.
        /// </summary>
        public double GetInverseFlattering()
        {
            bool p_bValid = true;

            if (m_err_num != 0)
            {
                this.m_clear_err0();
            }
            double dblRtn = 0.0;

            if (m_bInvFlatValid == p_bValid) { dblRtn = m_dInverseFlattening; }

            if (m_err_num != 0) { this.m_clear_err0(); }

            double dblE2 = m_e2;

            if (dblE2 != 0.0)
            {
                dblRtn = 1.0 / (1.0 - Math.Sqrt(1.0 - dblE2));
            }
            return dblRtn;
        }


        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetTransformable() { return (m_bTransformable); }


        public void SetTransformable([MarshalAs(UnmanagedType.U1)]bool transformable) { m_bTransformable = (transformable); }

        /// <summary>
        /// Destroys the object
        /// </summary>
        public void oo() { GC.SuppressFinalize(this); Finalize(); }
    }
}
