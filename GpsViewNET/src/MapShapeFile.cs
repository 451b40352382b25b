/*
 * Wraps a native object that draws a shape file on a map, letting callers set its fill brush,
 * border pen, resolution, labelling and the draw object used for nodes. It implements IDrawObject
 * and reports DOBJECT_MAP_SHAPE_FILE, so it can be handled alongside lines and other drawables.
 * Each accessor checks disposal, makes one native call and checks the native error state. Object
 * getters turn a zero handle into null and wrap any other handle in a new managed object.
 * NodeTemplate uses Map's helpers to turn a draw object into a handle and back, passing the object
 * type alongside the handle.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;

namespace GpsViewNET
{
    public class MapShapeFile : System.IDisposable, IDrawObject
    {
        #region native library interfaces
        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_Delete")]
        static extern void MapShapeFile_Delete(int handle);

        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetErrHandle")]
        static extern int MapShapeFile_GetErrHandle(int handle);

    
        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetBackground")]
        static extern int MapShapeFile_GetBackground(int handle);

        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_SetBackground")]
        static extern void MapShapeFile_SetBackground(int handle, int brush);


        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetBorder")]
        static extern int MapShapeFile_GetBorder(int handle);

        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_SetBorder")]
        static extern void MapShapeFile_SetBorder(int handle, int pen);


        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetResolution")]
        static extern void MapShapeFile_GetResolution(int handle, ref double resolution);

        /// <summary>
        /// Resolution travels through a pointer to double in both directions, hence ref on the
        /// setter too.
        /// </summary>
        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_SetResolution")]
        static extern void MapShapeFile_SetResolution(int handle, ref double v);


        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetShapeFile")]
        static extern int MapShapeFile_GetShapeFile(int handle);


        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetLabelTemplate")]
        static extern int MapShapeFile_GetLabelTemplate(int handle);

        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_SetLabelTemplate")]
        static extern void MapShapeFile_SetLabelTemplate(int handle, int template);


        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetShowLabels")]
        static extern bool MapShapeFile_GetShowLabels(int handle);

        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_SetShowLabels")]
        static extern void MapShapeFile_SetShowLabels(int handle, bool showLabels);


        /// <summary>
        /// Returns the node template's handle and writes its object type into type, so the caller
        /// can rebuild a matching wrapper.
        /// </summary>
        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetNodeTemplate")]
        static extern int MapShapeFile_GetNodeTemplate(int handle, ref int type);

        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_SetNodeTemplate")]
        static extern void MapShapeFile_SetNodeTemplate(int handle, int in_draw_object, int in_type);

        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_GetID")]
        static extern int MapShapeFile_GetID(int handle);

        [DllImport("GpsLibCE", EntryPoint = "MapShapeFile_SetID")]
        static extern void MapShapeFile_SetID(int handle, int id);

        #endregion

        private bool m_disposed = false;

        internal int m_handle;

        private Error m_error = null;


        /// <summary>
        /// Built only inside the assembly from an existing native handle. The error handle is
        /// fetched at once so every later member can report native failures.
        /// </summary>
        internal MapShapeFile(int handle)
        {
            m_handle = handle;
            m_error = new Error( MapShapeFile_GetErrHandle(m_handle));
        }

        ~MapShapeFile()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Drops the Error reference only when called from Dispose. MapShapeFile_Delete runs on
        /// both paths, and m_disposed keeps it from running twice.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    m_error = null;
                }

                MapShapeFile_Delete(m_handle);

                m_handle = 0;
            }

            m_disposed = true;
        }

        private void m_check_disposed()
        {
            if (m_disposed)
            {
                throw new ObjectDisposedException("MapShapeFile");
            }
        }

        #region properties

        /// <summary>
        /// A fixed type tag that needs no native call; the NodeTemplate setter sends the same kind
        /// of tag next to a handle.
        /// </summary>
        public ObjectType ObjectType
        {
            get
            {
                return ObjectType.DOBJECT_MAP_SHAPE_FILE;
            }
        }


        public int ID
        {
            set
            {
                m_check_disposed();

                MapShapeFile_SetID(m_handle, value);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                int ret = MapShapeFile_GetID(m_handle);

                m_check_err();

                return ret;
            }
        }


        public Brush Background
        {
            set
            {
                m_check_disposed();

                // A null brush is sent as handle 0, matching the getter's mapping of 0 to null.
                MapShapeFile_SetBackground(m_handle, value != null ? value.m_handle : 0);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                int handle = MapShapeFile_GetBackground(m_handle);

                m_check_err();

                if (0 ==  handle)
                {
                    return null;
                }

                return new Brush(handle);
            }
        }

        public  Pen Border
        {
            set
            {
                m_check_disposed();

                MapShapeFile_SetBorder(m_handle, value != null ? value.m_handle : 0);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                int handle = MapShapeFile_GetBorder(m_handle);

                m_check_err();

                if (0 == handle)
                {
                    return null;
                }

                return new Pen(handle);
            }
        }


        public double Resolution
        {
            set
            {
                m_check_disposed();

                // value is the setter's own copy, so passing it by ref lets the native side read
                // it through a pointer without touching caller state.
                MapShapeFile_SetResolution(m_handle, ref value);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                // Initialised because a ref argument must be definitely assigned before the call;
                // the native getter fills it in.
                double ret = 0;

                MapShapeFile_GetResolution(m_handle, ref ret);

                m_check_err();

                return ret;
            }
        }


        public GpsShapeNET.ShapeFile ShapeFile
        {
            get
            {
                m_check_disposed();

                int handle = MapShapeFile_GetShapeFile(m_handle);

                m_check_err();

                if (0 == handle)
                {
                    return null;
                }

                // The shape file wrapper comes from the GpsShapeNET namespace and is built on the
                // returned handle like the other object getters.
                return new GpsShapeNET.ShapeFile(handle);
            }
        }


        public LabelTemplate LabelTemplate
        {
            set
            {
                m_check_disposed();

                MapShapeFile_SetLabelTemplate(m_handle, value != null ? value.m_handle : 0);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                int handle = MapShapeFile_GetLabelTemplate(m_handle);

                m_check_err();

                if (0 == handle)
                {
                    return null;
                }

                return new LabelTemplate(handle);
            }
        }

    
        /// <summary>
        /// The template can be any IDrawObject, so its type is sent with its handle and read back
        /// with it.
        /// </summary>
        public IDrawObject NodeTemplate
        {
            set
            {
                m_check_disposed();

                // Stays 0 when value is null, so clearing the template sends type 0.
                int type = 0;

                if (null != value)
                {
                    type = (int) value.ObjectType;
                }
            

                MapShapeFile_SetNodeTemplate(m_handle, Map.m_get_draw_object_handle(value), type);

                m_check_err();
            }

            get
            {
                m_check_disposed();

                int type = 0;

                // The native call returns the handle and fills type through the ref argument. Both
                // are handed to Map.m_make_object to build the returned object.
                int handle = MapShapeFile_GetNodeTemplate(m_handle, ref type);

                 m_check_err();

                return Map.m_make_object(handle, (ObjectType) type);
            }
        }

    
        public bool ShowLabels
        {
            get
            {
                m_check_disposed();

                bool ret = MapShapeFile_GetShowLabels(m_handle);

                m_check_err();

                return ret;
            }

            set
            {
                m_check_disposed();

                MapShapeFile_SetShowLabels(m_handle, value);
            }
        }
        #endregion properties

        #region errors

        /// <summary>
        /// Throws with the native error number and description if the last call on this object
        /// failed.
        /// </summary>
        void m_check_err()
        {
            m_error.m_check_err();
        }

        #endregion errors
    }
}
