/*
 * Wraps a native map, giving its name, its size as a Point, a datum grid template as a Position,
 * and a three-point calibration set through SetScale. Each member checks disposal, makes one
 * native call, and then checks errors through the Error object fetched in the constructor.
 * Returned objects are new managed wrappers around native handles, with zero mapped to null.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
using GpsToolsNET;

namespace GpsViewNET
{
    public class MapData
    {
        #region native library interfaces
        [DllImport("GpsLibCE", EntryPoint = "Map_Delete")]
        static extern void Map_Delete(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Map_GetErrHandle")]
        static extern int Map_GetErrHandle(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Map_GetName")]
        static extern void Map_GetName(int handle, ref IntPtr v);

        [DllImport("GpsLibCE", EntryPoint = "Map_SetScale")]
        static extern void Map_SetScale(int handle, int pos1, int point1, int pos2, int point2, int pos3, int point3);

        [DllImport("GpsLibCE", EntryPoint = "Map_GetSize")]
        static extern Int32 Map_GetSize(int handle);

        [DllImport("GpsLibCE", EntryPoint = "Map_GetDatumGridTemplate")]
        static extern Int32 Map_GetDatumGridTemplate(int handle);
        #endregion

        private bool m_disposed = false;

        internal int m_handle;

        private Error m_error;

        internal MapData(int handle)
        {
            m_handle = handle;
            m_error = new Error( Map_GetErrHandle( m_handle ));
        }


        ~MapData()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Map_Delete runs both on explicit disposal and from the finalizer, and m_disposed
        /// prevents a second delete. Only the explicit path clears m_error.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_error = null;
                }

                Map_Delete(m_handle);

                m_handle = 0;
            }

            m_disposed = true;
        }

        private void m_check_disposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("MapData");
            }
        }

        public String Name
        {
            get
            {
                m_check_disposed();

                IntPtr bstr_ptr = new IntPtr(0);

                Map_GetName(m_handle, ref bstr_ptr);

                String ret = Tools.BstrToString(bstr_ptr);

                m_check_err();

                return ret;
            }
        }

        /// <summary>
        /// Pairs each geographic Position with a Point, three pairs in all, and hands their native
        /// handles to Map_SetScale in the order pos1, pnt1, pos2, pnt2, pos3, pnt3. Any null
        /// argument is sent as handle 0. Whether the native side accepts that is reported through
        /// m_check_err.
        /// </summary>
        public void SetScale(Position objPosition1, Point objPoint1, Position objPosition2, Point objPoint2, Position objPosition3, Point objPoint3)
        {
            m_check_disposed();

            // Zero is the handle used for an absent argument.
            int pos1 = 0;
            int pos2 = 0;
            int pos3 = 0;

            int pnt1 = 0;
            int pnt2 = 0;
            int pnt3 = 0;

            // Position exposes its handle through the Handle property, while a Point's handle is
            // read from its m_handle field.
            if (null != objPosition1) {
                pos1 = objPosition1.Handle;
            }

            if (null != objPosition2)
            {
                pos2 = objPosition2.Handle;
            }

            if (null != objPosition3)
            {
                pos3 = objPosition3.Handle;
            }

            if (null != objPoint1)
            {
                pnt1 = objPoint1.m_handle;
            }

            if (null != objPoint2)
            {
                pnt2 = objPoint2.m_handle;
            }

            if (null != objPoint3)
            {
                pnt3 = objPoint3.m_handle;
            }

            Map_SetScale(m_handle, pos1, pnt1, pos2, pnt2, pos3, pnt3);

            m_check_err();
        }


        public Point Size
        {
            get
            {
                m_check_disposed();

                Int32 handle = Map_GetSize(m_handle);

                m_check_err();

                // Zero means the native map returned no size object, so null is returned.
                if (0 == handle)
                {
                    return null;
                }

                return new Point(handle);
            }
        }


        public Position DatumGridTemplate
        {
            get
            {
                m_check_disposed();

                Int32 handle = Map_GetDatumGridTemplate(m_handle);

                m_check_err();

                // Same zero-to-null rule as Size; otherwise a new Position wrapper is built on the
                // returned handle.
                if (0 == handle)
                {
                    return null;
                }

                return new Position(handle);
            }
        }

        #region errors

        void m_check_err()
        {
            m_error.m_check_err();
        }

        #endregion errors
    }
}
