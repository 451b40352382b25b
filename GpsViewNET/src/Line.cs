/*
 * Wraps a native line draw object between two positions drawn with a pen. It implements
 * IDrawObject so code handling drawables can treat it like the others, reporting its type as
 * DOBJECT_LINE. Each accessor checks disposal, makes one native call and then checks the native
 * error state. Getters that return objects turn a zero handle into null and otherwise wrap the
 * returned handle in a new managed object.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using GpsToolsNET;

namespace GpsViewNET
{
    public class Line : System.IDisposable, IDrawObject
    {
        #region native library interfaces

        [DllImport("GpsLibCE", EntryPoint = "Line_New")]
        static extern Int32 Line_New();

        [DllImport("GpsLibCE", EntryPoint = "Line_Delete")]
        static extern void Line_Delete(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Line_GetErrHandle")]
        static extern int Line_GetErrHandle(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Line_GetID")]
        static extern int Line_GetID(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Line_SetID")]
        static extern void Line_SetID(int handle, int id);

        [DllImport("GpsLibCE", EntryPoint = "Line_GetPosition1")]
        static extern Int32 Line_GetPosition1(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Line_SetPosition1")]
        static extern void Line_SetPosition1(int handle, int v);

        [DllImport("GpsLibCE", EntryPoint = "Line_GetPosition2")]
        static extern Int32 Line_GetPosition2(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Line_SetPosition2")]
        static extern void Line_SetPosition2(int handle, int v);

        [DllImport("GpsLibCE", EntryPoint = "Line_GetPen")]
        static extern Int32 Line_GetPen(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Line_SetPen")]
        static extern void Line_SetPen(int handle, int v);

        #endregion

        private bool m_disposed = false;

        internal int m_handle;


        private Error m_error = null;

        /// <summary>
        /// Only in-assembly code builds a Line, from a handle it already holds; the error handle is
        /// read from it immediately.
        /// </summary>
        internal Line(int handle)
        {
            m_handle = handle;

            m_error = new Error( Line_GetErrHandle(m_handle));
        }


        ~Line()
        {
            Dispose(false);
        }


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// The native line is deleted on both the explicit and the finalizer path, and m_disposed
        /// blocks a repeat delete. Only the explicit path clears m_error, because other managed
        /// objects may already be finalized.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_error = null;
                }

                Line_Delete(m_handle);
                m_handle = 0;
            }

            m_disposed = true;
        }



        private void m_check_disposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("Line");
            }
        }

        #region properties
        
        /// <summary>
        /// A constant, so it needs no native call and still answers after disposal; callers use it
        /// to tell which kind of draw object they hold.
        /// </summary>
        public ObjectType ObjectType
        {
            get
            {
                return ObjectType.DOBJECT_LINE;
            }
        }

        public Int32 ID
        {
            set
            {
                m_check_disposed();

                Line_SetID(m_handle, value);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                Int32 ret = Line_GetID(m_handle);

                m_check_err();

                return ret;

            }
        }

        public Position Position1
        {
            set
            {
                m_check_disposed();

                // Only the Position's native Handle is passed to the line, not the managed object.
                Line_SetPosition1(m_handle,value.Handle);

                m_check_err();
            }


            get
            {
                m_check_disposed();

                Int32 h = Line_GetPosition1(m_handle);

                m_check_err();

                // A zero handle means no first position is set, so null is returned instead of
                // wrapping 0.
                if (0 == h)
                {
                    return null;
                }

                // Each read creates a new Position wrapper around the returned handle, so two
                // reads give two distinct managed objects.
                return new Position(h);
            }
        }



        public Position Position2
        {
            set
            {
                m_check_disposed();

                Line_SetPosition2(m_handle, value.Handle);

                m_check_err();
            }
            get
            {
                m_check_disposed();

                Int32 h = Line_GetPosition2(m_handle);

                m_check_err();

                if (0 == h)
                {
                    return null;
                }

                return new Position(h);
            }
        }


        public Pen Pen
        {
            set
            {
                m_check_disposed();

                // A null pen is sent as handle 0, which the getter below maps back to null.
                Line_SetPen(m_handle, value != null ? value.m_handle : 0);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                Int32 h = Line_GetPen(m_handle);

                m_check_err();

                if (0 == h)
                {
                    return null;
                }

                // The new Pen's own Dispose and finalizer both call Pen_Delete on handle h.
                return new Pen(h);
            }
        }
        #endregion properties

        #region errors

        void m_check_err()
        {
            m_error.m_check_err();
        }

        #endregion errors
    }
}
