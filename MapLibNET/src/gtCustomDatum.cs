/*
 * Holds one user-defined datum: an ellipsoid given by semi-major axis and e², a seven-parameter
 * shift, a name and a transformable flag. gtDatumCalc reads these through the getters into its
 * gtEllipsoid and gtDatum records and writes them back through the setters. Almost every accessor
 * first clears any error left on the object, then reads or writes a single field. Rotations are
 * held only in radians, and the seconds accessors convert on each call, so the two views cannot
 * drift apart. The name is reference-counted and swapped by SetName.
 */
namespace MapLibNET
{
    /// <summary>
    /// Datum parameters: semi-major axis a, eccentricity squared e², three translations, three
    /// rotations stored in radians, and a scale factor.
    /// </summary>
    internal partial class gtCustomDatum : gtObject
    {
        /// <summary>
        /// gtDatumCalc rejects a custom datum whose value here is not above zero, so a fresh object
        /// left at the default 0 cannot be used for conversions until this is set.
        /// </summary>
        private double m_semi_major_axis;
        /// <summary>
        /// When this is 0, GetInverseFlattening cannot use its formula, which would divide by zero,
        /// and falls back to the stored flattening.
        /// </summary>
        private double m_e2;
        private double m_delta_x;
        private double m_delta_y;
        private double m_delta_z;
        /// <summary>
        /// These are radians, and gtDatumCalc's m_shift uses them directly as small-angle matrix
        /// terms, with no sine or cosine.
        /// </summary>
        private double m_rot_x;
        private double m_rot_y;
        private double m_rot_z;
        /// <summary>
        /// This is in parts per million: m_shift in gtDatumCalc multiplies by 1 + scale × 1e-6, so
        /// 0 leaves distances unchanged and 2.5 stretches 1000 m to 1000.0025 m.
        /// </summary>
        private double m_scale;
        private gtString m_strName;
        /// <summary>
        /// GetInverseFlattening reads this only while m_bInvFlatValid is true and e² is 0.
        /// </summary>
        private double m_dInverseFlattening;
        private bool m_bInvFlatValid;
        /// <summary>
        /// When this is false, m_shift in gtDatumCalc skips this datum's seven parameters and moves
        /// the point only by changing ellipsoid.
        /// </summary>
        private bool m_bTransformable;

        public double GetSemiMajorAxis()
        {
            // Any error number left by an earlier call is cleared before the field is touched, and
            // every getter and setter here does the same except GetTransformable and
            // SetTransformable.
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_semi_major_axis;
        }

        public void SetSemiMajorAxis(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_semi_major_axis = v;
        }

        public double GetE2()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_e2;
        }

        public double GetDeltaX()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_delta_x;
        }

        public double GetDeltaY()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_delta_y;
        }

        public double GetDeltaZ()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_delta_z;
        }

        public void SetDeltaX(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_delta_x = v;
        }

        public void SetDeltaY(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_delta_y = v;
        }

        public void SetDeltaZ(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_delta_z = v;
        }

        public double GetRotXRads()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_rot_x;
        }

        public double GetRotYRads()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_rot_y;
        }

        public double GetRotZRads()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_rot_z;
        }

        public void SetRotXRads(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_rot_x = v;
        }

        public void SetRotYRads(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_rot_y = v;
        }

        public void SetRotZRads(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_rot_z = v;
        }

        public double GetRotXSeconds()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // 206264.806... is the number of arcseconds per radian; 1e-5 rad returns about 2.06
            // seconds.
            return m_rot_x * 206264.80624709636;
        }

        public double GetRotYSeconds()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_rot_y * 206264.80624709636;
        }

        public double GetRotZSeconds()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_rot_z * 206264.80624709636;
        }

        public void SetRotXSeconds(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // One arcsecond is 4.848e-6 rad, so 1.0 stores 4.848e-6.
            m_rot_x = v * Module.SECS_TO_RADS;
        }

        public void SetRotYSeconds(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_rot_y = v * Module.SECS_TO_RADS;
        }

        public void SetRotZSeconds(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_rot_z = v * Module.SECS_TO_RADS;
        }

        public double GetScaleFactor()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_scale;
        }

        public void SetScaleFactor(double v)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            m_scale = v;
        }

        /// <summary>
        /// The new name gains its reference before the old one is released, so passing the current
        /// name again keeps it alive.
        /// </summary>
        public void SetName(gtString name)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (name != null)
            {
                name.AddReference();
            }
            // While the process is shutting down, the old name is dropped without being released
            // or having its __dtor run, and the new one is stored either way.
            if (m_strName != null && !System.Environment.HasShutdownStarted)
            {
                // When ReleaseObject returns 0, the string's __dtor runs here; any other count
                // leaves it to its other holders.
                if (m_strName.ReleaseObject() == 0)
                {
                    m_strName.__dtor();
                }
                m_strName = null;
            }
            m_strName = name;
        }

        /// <summary>
        /// A nonzero e² overrides the stored value: 1/f = 1/(1 - sqrt(1 - e²)). With e² =
        /// 0.00669438, sqrt gives 0.99664719, and the result is about 298.257. When e² is 0, the
        /// stored value is returned if valid, else 0.
        /// </summary>
        public double GetInverseFlattening()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            double inverse_flattening = 0.0;
            if (m_bInvFlatValid)
            {
                inverse_flattening = m_dInverseFlattening;
            }
            double e2 = GetE2();
            if (e2 != 0.0)
            {
                inverse_flattening = 1.0 / (1.0 - System.Math.Sqrt(1.0 - e2));
            }
            return inverse_flattening;
        }

        public bool GetTransformable()
        {
            return m_bTransformable;
        }

        public void SetTransformable(bool transformable)
        {
            m_bTransformable = transformable;
        }

        /// <summary>
        /// The new modifier hides gtObject's __dtor, so a call through a gtObject reference reaches
        /// that one instead; this version only stops the finalizer from running.
        /// </summary>
        public new void __dtor()
        {
            System.GC.SuppressFinalize(this);
        }
    }
}
