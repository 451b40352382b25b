using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Runtime.CompilerServices;
using GpsToolsNET;
using GpsShapeNET;

namespace GpsViewNET
{
	/// <summary>
	/// Map displays GPS map files in a Windows Forms control.
	/// </summary>
	public class Map : Control
	{
	//Declarations
		private static int iMapCount = 0;

        //Handlers
		private OnObjectDown m_OnObjectDown;
		private OnObjectUp m_OnObjectUp;
		private OnMouseDown m_OnMouseDown;
		private OnMouseUp m_OnMouseUp;
		private OnMouseMove m_OnMouseMove;
		private OnDrawComplete m_OnDrawComplete;
		private OnDraw m_ControlDraw;

        //Variables
		private bool m_disposed;
		private string m_text;

        private int m_handle;
		private Error m_error;

        private object m_syncObject = new object();
        private bool m_bTerminated;

        //Native
        [DllImport("GpsLibCE")]
        private static extern int Viewer_New();
        [DllImport("GpsLibCE")]
        private static extern void Viewer_Delete(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetErrHandle(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetPosition(int handle);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_SetPosition(int handle, int position);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetOffsetX(int handle);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_SetOffsetX(int handle, int value);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetOffsetY(int handle);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_SetOffsetY(int handle, int value);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetLeft(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetTop(int handle);
        [DllImport("GpsLibCE", CharSet = CharSet.Unicode)]
        private static extern void Viewer_Open(int handle, string filePath, string encryptionKey);
        [DllImport("GpsLibCE", CharSet = CharSet.Unicode)]
        private static extern void Viewer_Merge(int handle, string filePath, string encryptionKey);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_Close(int handle);
        [DllImport("GpsLibCE", CharSet = CharSet.Unicode)]
        private static extern int Viewer_NewIcon(int handle, string name);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_NewLine(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_NewEllipse(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_NewRectangle(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_NewLabel(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_NewMapShape(int handle, int shape);
        [DllImport("GpsLibCE", CharSet = CharSet.Unicode)]
        private static extern int Viewer_NewMapShapeFile(int handle, int shapeFile, string layerName);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_DeleteObject(int handle, int objectHandle, int objectType);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_Point2Position(int handle, int point);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_Position2Point(int handle, int position);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_OnDraw(int handle, int left, int top, int width, int height, int hdc);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetByPoint(int handle, int point, ref int objectType);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetByID(int handle, int id, ref int objectType);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetByIndex(int handle, int index, ref int objectType);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetByPosition(int handle, int position, int drawObject, int inObjectType, ref int objectType);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetIndex(int handle, int drawObject, int objectType);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_SetIndex(int handle, int drawObject, int objectType, int index);
        [DllImport("GpsLibCE", CharSet = CharSet.Unicode)]
        private static extern int Viewer_ActiveLayer(int handle, string name);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetLayers(int handle);
        [DllImport("GpsLibCE", CharSet = CharSet.Unicode)]
        private static extern int Viewer_ActiveMapData(int handle, string name);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetMapLib(int handle);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_GetZoom(int handle, ref double value);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_SetZoom(int handle, ref double value);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_GetRotation(int handle, ref double value);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_SetRotation(int handle, ref double value);
        [DllImport("GpsLibCE", CharSet = CharSet.Unicode)]
        private static extern int Viewer_SetControlName(int handle, string name);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetBackground(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_SetBackground(int handle, int brush);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetRefreshObject(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_SetSize(int handle, int width, int height);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_Update(int handle, int width, int height);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_UpdateAsync(int handle, int width, int height);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_SetUpdateInterval(int handle, int value);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_GetUpdateInterval(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_ZoomByBoundingBoxPoint(int handle, int upperLeft, int lowerRight);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_ZoomByBoundingBoxPosition(int handle, int upperLeft, int lowerRight);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_ZoomByBoundingBoxDouble(int handle, ref double minX, ref double maxX, ref double minY, ref double maxY, int datumGridTemplate);
        [DllImport("GpsLibCE")]
        private static extern void Viewer_CancelUpdate(int handle);
        [DllImport("GpsLibCE")]
        private static extern int Viewer_Shutdown();

		///<summary>
		///Map initialization.
		///</summary>
		public Map()
		{
			// The instance count is raised before the native viewer exists. The catch below lowers
			// it again and drops the finalizer, so a failed construction neither keeps
			// Viewer_Shutdown from running when the last live Map is disposed nor is disposed again.
			Interlocked.Increment(ref iMapCount);
		    
		    try
		    {
		        // If the native library cannot be loaded, the P/Invoke throws here. The exception
		        // is turned into one clear message.
		        m_handle = Viewer_New();
		    }
		    catch (Exception)
		    {
		        Interlocked.Decrement(ref iMapCount);
		        GC.SuppressFinalize(this);
		        throw new Exception("GpsLibCE.dll is missing! Visit www.vendor.example/gpstools for instructions on how to install it.");
		    }
		    
		    // A zero handle means the native viewer was not created. The control is then left
		    // without an error object, mouse handlers or refresh worker, and m_error stays null.
		    if (m_handle != 0)
			{
                // Gives the native viewer a unique-ish window name built from a random number. The
                // name is written through base.Text because the Text override below stores only a
                // managed string and never reaches the native side.
                Random rnd = new Random();
                base.Text = "GpsView.Map " + rnd.Next().ToString();
                Viewer_SetControlName(m_handle, base.Text);

                // Property setters and methods call m_check_err after each native call. These
                // checks depend on m_error being set here.
				m_error = new Error(Viewer_GetErrHandle(m_handle));

				Viewer_SetSize(m_handle, Width, Height);

                MouseDown += new System.Windows.Forms.MouseEventHandler(this.Map_MouseDown);
                MouseMove += new System.Windows.Forms.MouseEventHandler(this.Map_MouseMove);
                MouseUp += new System.Windows.Forms.MouseEventHandler(this.Map_MouseUp);

                // Starts the refresh worker with the native refresh object handle. The worker
                // keeps running until Close sets Terminated.
                ThreadPool.QueueUserWorkItem(new WaitCallback(this.m_runInvoke), Viewer_GetRefreshObject(m_handle));
			}
		}

        ///<summary>
        ///Object destroyal.
        ///</summary>
        ~Map()
		{
			Dispose(false);
		}

        ///<summary>
        ///OnObjectDown event is triggered whenever a draw object has been pressed.
        ///</summary>
		public event OnObjectDown OnObjectDown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_OnObjectDown+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_OnObjectDown-=value; }
		}

        ///<summary>
        ///OnObjectUp event is triggered whenever a draw object has been released.
        ///</summary>
        public event OnObjectUp OnObjectUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_OnObjectUp+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_OnObjectUp-=value; }
		}

        ///<summary>
        ///OnMouseDown event, executed when mouse is pressed, will not trigger if a draw object has been pressed.
        ///</summary>
        public event OnMouseDown OnMouseDown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_OnMouseDown+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_OnMouseDown-=value; }
		}

        ///<summary>
        ///OnMouseUp event, executed when mouse is released, will not trigger if a draw object has been released.
        ///</summary>
        public event OnMouseUp OnMouseUp
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_OnMouseUp+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_OnMouseUp-=value; }
		}

        ///<summary>
        ///OnMouseMove event, executed when mouse is moved.
        ///</summary>
        public event OnMouseMove OnMouseMove
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_OnMouseMove+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_OnMouseMove-=value; }
		}

		///<summary>
        ///OnDrawComplete event is executed when draw complete is signaled from the native library.
        ///</summary>
        ///<remarks>
        ///The control is refreshed before the OnDrawComplete event is executed.
        ///</remarks>
        public event OnDrawComplete OnDrawComplete
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_OnDrawComplete+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_OnDrawComplete-=value; }
		}

        ///<summary>
        ///OnDraw event is called by each OnPaint call to the Map object, allows for drawing in the Map object.
        ///</summary>
		public event OnDraw OnDraw
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { m_ControlDraw+=value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { m_ControlDraw-=value; }
		}

        /// <summary>
        /// Runs once per instance; m_disposed guards any repeat. The native viewer is closed before
        /// it is deleted, and the whole native library is shut down only when the last Map goes
        /// away.
        /// </summary>
        protected override void Dispose(bool disposing)
		{
			if(!m_disposed)
			{
				Interlocked.Decrement(ref iMapCount);

				// Managed references are cleared only when called from Dispose, not from the
				// finalizer.
				if (disposing)
				{
					m_error = null;
				}

		        // Close sets Terminated so the refresh worker stops, then closes the native
		        // viewer. It must run before Viewer_Delete, which frees the handle the worker and
		        // Close both use.
		        Close();

				// Under the lock the refresh worker takes to release its refresh object.
				lock (m_syncObject)
				{
					Viewer_Delete(m_handle);
					m_handle = 0;
				}

			    // The shared native library is shut down only after the last Map instance is
			    // disposed, because all instances share it.
			    if (iMapCount <= 0)
			    {
                    Viewer_Shutdown();
			    }
			}
			// Set outside the guard, so repeat calls stay no-ops.
			m_disposed = true;
			base.Dispose(disposing);
		}

		private void m_check_disposed()
		{
			if(m_disposed)
			{
				throw new ObjectDisposedException("Map");
			}
		}

        /// <summary>
        /// Same lock-guarded flag as Terminated. It lets the refresh thread and the UI thread read
        /// and write the flag without a race.
        /// </summary>
        private bool m_terminated
        {
            get
            {
                bool retVal;
                lock (m_syncObject)
                {
                    retVal = m_bTerminated;
                }
                return retVal;
            }
            set
            {
                lock (m_syncObject)
                {
                    m_bTerminated = value;
                }
            }
        }
		
        ///<summary>
        ///Gets or sets the minimum refresh interval that timer-based map updates should have.
        ///</summary>
        ///<value>
        ///The minimum time, in milliseconds, between two map updates after a timer event.
        ///</value>
        public int UpdateInterval
        {
            get
            {
                m_check_disposed();

                int nUpdateInterval = Viewer_GetUpdateInterval(m_handle);
                m_check_err();

                return nUpdateInterval;
            }
            set
            {
                m_check_disposed();

                Viewer_SetUpdateInterval(m_handle, value);
                m_check_err();
            }
        }

        ///<summary>
        ///Gets or sets the geographical position at the center of the map. 
        ///</summary>
        ///<value>
        ///This is the geographical position located at the current offset.
        ///</value>
		public GpsToolsNET.Position Position
		{
			get
			{
				m_check_disposed();
                
                int handle = Viewer_GetPosition(m_handle);
                m_check_err();

                if (handle != 0)
                {
                    return new GpsToolsNET.Position(handle);
                }
                else
                {
                    return null;
                }
			}
			set
			{
				m_check_disposed();
                // value must not be null. Its handle is read without a check.
				Viewer_SetPosition(m_handle, value.Handle);
                m_check_err();
			}
		}

        /// <summary>
        ///Gets or sets the horizontal offset of the map, relative to the UI control.
        ///</summary>
		/// <value>
        /// Horizontal offset of the map.
        /// </value>
		public int OffsetX
		{
			get
			{
				m_check_disposed();
				
                int val = Viewer_GetOffsetX(m_handle);
				m_check_err();

				return val;
			}
			set
			{
				m_check_disposed();
				Viewer_SetOffsetX(m_handle, value);
				m_check_err();
			}
		}

        ///<summary>
        ///Gets or sets the vertical offset of the map, relative to the UI control.
        ///</summary>
        ///<value>
        ///Vertical offset of the map.
        ///</value>
		public int OffsetY
		{
			get
			{
				m_check_disposed();
				
                int val = Viewer_GetOffsetY(m_handle);
                m_check_err();

                return val;
			}
			set
			{
				m_check_disposed();

				Viewer_SetOffsetY(m_handle, value);
                m_check_err();
			}
		}

        ///<summary>
        ///Gets all the Layers that have been added to the Map object.
        ///</summary>
		///<value>
        ///The Layers found in the Map object, will be null if Layers does not exist.
        /// </value>
        public Layers Layers
        {
            get
            {
                m_check_disposed();

                int handle = Viewer_GetLayers(m_handle);
                m_check_err();
                
                if (handle != 0)
                {
                    return new Layers(handle);
                }
                else
                {
                    return null;
                }
            }
        }

        ///<summary>
        ///Gets the MapLib object, that contains assigned Map Data to the Map Layers.
        ///</summary>
		///<value>
        ///The MapLib with installed Map Data. Will return null if there is no MapLib.
        /// </value>
        public MapLib MapLib
        {
            get
            {
                m_check_disposed();

                int handle = Viewer_GetMapLib(m_handle);
                m_check_err();
                
                if (handle != 0)
                {
                    return new MapLib(handle);
                }
                else
                {
                    return null;
                }
            }
        }

        ///<summary>
        ///Gets or sets the zoom level of the Map object.
        ///</summary>
        ///<value>
        ///Zoom property determines the resolution of the map.
        ///</value>
		public double Zoom
		{
			get
			{
				m_check_disposed();

                double val = 0.0;
                Viewer_GetZoom(m_handle, ref val);
				m_check_err();

                return val;
			}
			set
			{
				m_check_disposed();

				// Passed by reference to match the native signature. Only the local copy of value
				// is affected.
				Viewer_SetZoom(m_handle, ref value);
				m_check_err();
			}
		}

        ///<summary>
        ///Gets or sets the map rotation. The value is given in radians.
        ///</summary>
		///<value>
        ///Map rotation in radians.
        /// </value>
        public double Rotation
		{
			get
			{
				m_check_disposed();

                double val = 0.0;
				Viewer_GetRotation(m_handle, ref val);
				m_check_err();

                return val;
			}
			set
			{
				m_check_disposed();

				Viewer_SetRotation(m_handle, ref value);
				m_check_err();
			}
		}
		
        ///<summary>
        ///Gets or sets the brush that is used to draw the background of the Map object.
        ///</summary>
		///<value>
        ///The Brush used to draw the background, null if no background set.
        /// </value>
        public Brush Background
        {
            get
            {
                m_check_disposed();

                int handle = Viewer_GetBackground(m_handle);
                m_check_err();

                if (handle != 0)
                {
                    return new Brush(handle);
                }
                else
                {
                    return null;
                }
            }
            set
            {
                m_check_disposed();

                // A null value passes handle 0 and clears the background.
                Viewer_SetBackground(m_handle, value != null ? value.m_handle : 0);
                m_check_err();
            }
        }

        ///<summary>
        ///Gets or sets the text of the Map control.
        ///</summary>
		public override string Text
		{
			// Managed-only text. It is separate from the native control name set through base.Text
			// in the constructor.
			get { return m_text ?? ""; }
			set { m_text = value; }
		}

		///<summary>
        ///Opens a map file.
        ///</summary>
		///<param name="FilePath">
        ///Path to map file to open.
        /// </param>
        public void Open(string FilePath)
		{
			m_check_disposed();

            Viewer_Open(m_handle, FilePath, null);
			m_check_err();
		}

		///<summary>
        ///Opens an encrypted map file.
        ///</summary>
		///<param name="FilePath">
        ///Path to map file to open.
        /// </param>
		///<param name="EncryptionKey">
        ///Shared secret encryption key. 
        /// </param>
        public void Open(string FilePath, string EncryptionKey)
        {
            m_check_disposed();

            Viewer_Open(m_handle, FilePath, EncryptionKey);
            m_check_err();
        }

		///<summary>
        ///Merges a map file into the current Map object.
	 	///</summary>
		///<param name="FilePath">
        ///Path to map file to merge in.
        /// </param>
		public void Merge(string FilePath)
		{
			m_check_disposed();

			Viewer_Merge(m_handle, FilePath, null);
			m_check_err();
		}

		///<summary>
        ///Merges an encrypted map file into the current Map object.
	 	///</summary>
		///<param name="FilePath">
        ///Path to map file to merge in.
        ///</param>
        ///<param name="EncryptionKey">
        ///Shared encryption secret
        ///</param>
		public void Merge(string FilePath, string EncryptionKey)
		{
			m_check_disposed();

			Viewer_Merge(m_handle, FilePath, EncryptionKey);
			m_check_err();
		}
		
        ///<summary>
        ///Closes the Map object.
        ///</summary>
		public void Close()
		{
			// Sets the stop flag before closing the native viewer, so the refresh worker cannot
			// repaint a closed map. Close throws if the map is already disposed.
			m_check_disposed();

            Terminated = true;

		    Viewer_Close(m_handle);
		}

		///<summary>
        ///Creates an icon draw object.
        ///</summary>
        ///<param name="Name">
        ///Icon name to use for drawing the icon.
        /// </param>
		///<returns>
        ///Returns an icon or null if no icon was created.
        ///</returns>
        public Icon NewIcon(string Name)
		{
			m_check_disposed();

			int handle = Viewer_NewIcon(m_handle,Name);
			m_check_err();

			if(handle != 0)
			{
				return new Icon(handle);
			}
			else
			{
				return null;
			}
		}

		///<summary>
        ///Creates a line draw object.
        ///</summary>
        ///<returns>
        ///Returns a line draw object or null if no line was created.
        ///</returns>
        public Line NewLine()
		{
			m_check_disposed();

			int handle = Viewer_NewLine(m_handle);
			m_check_err();

			if(handle != 0)
			{
				return new Line(handle);
			}
			else
			{
				return null;
			}
		}

		///<summary>
        ///Creates an ellipse draw object.
        ///</summary>
        ///<returns>
        ///Returns an ellipse draw object or null if no Ellipse could be created.
        ///</returns>
        public Ellipse NewEllipse()
		{
			m_check_disposed();

			int handle = Viewer_NewEllipse(m_handle);
			m_check_err();

			if(handle != 0)
			{
				return new Ellipse(handle);
			}
			else
			{
				return null;
			}
		}

		///<summary>
        ///Creates a rectangle draw object.
        ///</summary>
        ///<returns>
        ///Returns a rectangle draw object, null if no rectangle was created.
        ///</returns>
        public Rectangle NewRectangle()
		{
			m_check_disposed();

			int handle = Viewer_NewRectangle(m_handle);
			m_check_err();

			if(handle != 0)
			{
				return new Rectangle(handle);
			}
			else
			{
				return null;
			}
		}

		///<summary>
        ///Creates a label draw object.
        ///</summary>
        ///<returns>
        ///Returns a label object, null if no label was created.
        ///</returns>
        public Label NewLabel()
		{
			m_check_disposed();

			int handle = Viewer_NewLabel(m_handle);
			m_check_err();

			if(handle != 0)
			{
				return new Label(handle);
			}
			else
			{
				return null;
			}
		}

		///<summary>
        ///Creates a MapShape draw object. MapShape draws geographically relative shapes onto the Map object.
        ///</summary>
		///<remarks>
        ///To draw a shape from a shape file, refer to NewMapShapeFile.
        ///</remarks>
        ///<returns>
        ///Returns a new MapShape object, null if no MapShape was created.
        ///</returns>
        public MapShape NewMapShape(GpsShapeNET.Shape Shape)
		{
			m_check_disposed();

			// A null shape is passed as handle 0.
			int handle = Viewer_NewMapShape(m_handle, Shape != null ? Shape.Handle : 0);
			m_check_err();

			if(handle != 0)
			{
				return new MapShape(handle);
			}
			else
			{
				return null;
			}
		}

		///<summary>
        ///Creates a MapShapeFile draw object. MapShapeFile draws a list of geographically relative shapes onto the Map object.
        ///</summary>
        ///<param name="ShapeFile">
        ///The shape file to draw.
        ///</param>
        ///<returns>
        ///Returns a new MapShapeFile object, null if no MapShapeFile was created.
        ///</returns>
        public MapShapeFile NewMapShapeFile(GpsShapeNET.ShapeFile ShapeFile)
        {
            return NewMapShapeFile(ShapeFile, null);
        }

		///<summary>
        ///Creates a MapShapeFile draw object. MapShapeFile draws a list of geographically relative shapes onto the Map object.
        ///</summary>
        ///<param name="ShapeFile">
        ///The shape file to draw.
        ///</param>
        ///<param name="LayerName">
        ///Name of the layer that this shape file should be added to.
        ///</param>
        ///<returns>
        ///Returns a new MapShapeFile object, null if no MapShapeFile was created.
        ///</returns>
		public MapShapeFile NewMapShapeFile(GpsShapeNET.ShapeFile ShapeFile, string LayerName)
		{
			m_check_disposed();

			// A null LayerName is passed to the native call as-is; NewMapShapeFile(ShapeFile)
			// relies on this.
			int handle = Viewer_NewMapShapeFile(m_handle, ShapeFile != null ? ShapeFile.Handle : 0, LayerName);
			m_check_err();

			if(handle != 0)
			{
				return new MapShapeFile(handle);
			}
			else
			{
				return null;
			}
		}
		
		///<summary>
        ///Cancels the running map update.
        ///</summary>
        public void CancelUpdate()
        {
            m_check_disposed();

            Viewer_CancelUpdate(m_handle);
            m_check_err();
        }

		///<summary>
        ///Synchronously updates the Map control.
        ///<para>
        ///Call CancelUpdate to terminate this call. 
        ///</para>
        ///</summary>
		public void Update()
		{
			// Blocks until the native update finishes or CancelUpdate is called. The current
			// control size is used, and no error check follows.
			m_check_disposed();

			Viewer_Update(m_handle, Width, Height);
		}

		///<summary>
        ///Asynchronously updates the Map control.
        ///<para>
        ///Call CancelUpdate to terminate this call.
        ///</para>
        ///</summary>
		public void UpdateAsync()
		{
			m_check_disposed();

			// Returns at once. When the native side signals, the refresh worker repaints.
			Viewer_UpdateAsync(m_handle, Width, Height);
		}

		///<summary>
        ///Gets the GPS Position that is associated with the supplied Point.
        ///</summary>
		///<param name="objPoint">
        ///Point object to calculate the Position from.
        ///</param>
        public GpsToolsNET.Position Point2Position(GpsViewNET.Point objPoint)
		{
			m_check_disposed();

			int handle = Viewer_Point2Position(m_handle, objPoint.m_handle);
			m_check_err();

			if(handle != 0)
			{
				return new GpsToolsNET.Position(handle);
			}
			else
			{
				return null;
			}
		}
		
        ///<summary>
        ///Gets a new Point object associated with the specified Position.
        ///</summary>
        ///<param name="objPosition">
        ///Position object to calculate the Point from.
        ///</param>
        ///<returns>
        ///A new Point object that represents the supplied Position object, or null if no Point can be created.
        ///</returns>
		public Point Position2Point(GpsToolsNET.Position objPosition)
		{
			m_check_disposed();

			int handle = Viewer_Position2Point(m_handle, objPosition.Handle);
			m_check_err();

			if(handle != 0)
			{
				return new Point(handle);
			}
			else
			{
				return null;
			}
		}
		
        ///<summary>
        ///Removes a Draw Object from the Map.
        ///</summary>
        ///<param name="objDrawObject">
        ///The Draw Object to delete.
        ///</param>
		public void Delete(IDrawObject objDrawObject)
		{
			m_check_disposed();

			// A null object is sent with a zero handle and a zero type.
			Viewer_DeleteObject(m_handle, m_get_draw_object_handle(objDrawObject), objDrawObject != null ? (int)objDrawObject.ObjectType : 0);
			m_check_err();
		}

		///<summary>
        ///Retrieves a Draw Object by ID.
        ///</summary>
		///<returns>
        ///Returns a Draw Object, or null if none found. Type of the item can be obtained through the ObjectType property.
        /// </returns>
        ///<param name="ID">
        ///ID of the Draw Object to retrieve.
        ///</param>
        public IDrawObject GetByID(int ID)
		{
			m_check_disposed();

			int objectType = 0;
			int object_handle = Viewer_GetByID(m_handle, ID, ref objectType);
			m_check_err();

			return m_make_object(object_handle, (ObjectType)objectType);
		}

		///<summary>
        ///Retrieves a Draw Object by its index location.
        ///</summary>
		///<returns>
        ///Returns a Draw Object or null if none was found. Type of the item can be obtained through the ObjectType property.
        /// </returns>
        ///<param name="Index">
        ///Index of the Draw Object to retrieve.
        ///</param>
		public IDrawObject GetByIndex(int Index)
		{
			m_check_disposed();

			int objectType = 0;
			int object_handle = Viewer_GetByIndex(m_handle, Index, ref objectType);
			m_check_err();

			return m_make_object(object_handle, (ObjectType)objectType);
		}

		///<summary>
        ///Retrieves a Draw Object by the supplied geographical Position.
        ///</summary>
        ///<returns>
        ///Will return null if no draw object was found. Type of the item can be obtained through the ObjectType property.
        /// </returns>
        ///<param name="objPosition">
        ///The Position to look for Draw Objects.
        ///</param>
        ///<param name="objDrawObject">
        ///The Draw Object to search from, or null to start at the beginning.
        ///</param>
		public IDrawObject GetByPosition(GpsToolsNET.Position objPosition, IDrawObject objDrawObject)
		{
			m_check_disposed();

			int objectType = 0;
			int in_objectType = objDrawObject != null ? (int)objDrawObject.ObjectType : 0;
			// Passing the previous result as objDrawObject continues the search after it; null
			// starts from the beginning. Unlike most calls here, this one does no error check
			// afterwards.
			int object_handle = Viewer_GetByPosition(m_handle, objPosition.Handle, m_get_draw_object_handle(objDrawObject), in_objectType, ref objectType);
		
			return m_make_object(object_handle, (ObjectType)objectType);
		}

		///<summary>
        ///Retrieves the index value from the specified Draw Object.
        ///</summary>
        ///<returns>
        ///Returns the index value of the Draw Object.
        /// </returns>
        ///<param name="objDrawObject">
        ///The Draw Object to retrieve index value from.
        ///</param>
	    public int GetIndex(IDrawObject objDrawObject)
		{
			m_check_disposed();

			// objDrawObject must not be null, because its ObjectType is read directly.
			return Viewer_GetIndex(m_handle, m_get_draw_object_handle(objDrawObject), (int)objDrawObject.ObjectType);
		}

		///<summary>
        ///Assigns a new Index value on a specified Draw Object.
        ///</summary>
		public void SetIndex(IDrawObject objDrawObject, int Index)
		{
			m_check_disposed();

			Viewer_SetIndex(m_handle, m_get_draw_object_handle(objDrawObject), (int)objDrawObject.ObjectType, Index);
		}

        ///<summary>
        ///Returns the active layer from the Map object.
        ///</summary>
        ///<returns>
        ///Null if no layer is found, otherwise the Layer to which the name refers.
        /// </returns>
        ///<param name="Name">
        ///The Name of a Layer.
        /// </param>
		public Layer ActiveLayer(string Name)
		{
			m_check_disposed();

			int layerHandle = Viewer_ActiveLayer(m_handle, Name);
			m_check_err();

			if(layerHandle != 0)
			{
				return new Layer(layerHandle);
			}
			else
			{
				return null;
			}
		}

		///<summary>
        ///Returns the active Map Data from the Map object.
        ///</summary>
		///<returns>
        ///Null if no Map Data is found, otherwise the Map Data to which the name refers.
        /// </returns>
        ///<param name="Name">
        ///The Name of a Layer.
        ///</param>
		public MapData ActiveMapData(string Name)
		{
			m_check_disposed();

			int handle = Viewer_ActiveMapData(m_handle, Name);
			m_check_err();

			if(handle != 0)
			{
				return new MapData(handle);
			}
			else
			{
				return null;
			}
		}

		///<summary>
        ///Zooms to the supplied bounding box.
        ///</summary>
		///<param name="UpperLeft">
        ///Upper left point of the bounding box.
        ///</param>
     	///<param name="LowerRight">
        ///Lower right point of the bounding box.
        ///</param>
		public void ZoomByBoundingBox(Point UpperLeft, Point LowerRight)
		{
			m_check_disposed();

			Viewer_ZoomByBoundingBoxPoint(m_handle, UpperLeft.m_handle, LowerRight.m_handle);
			m_check_err();
		}

		///<summary>
        ///Zooms to the supplied bounding box.
        ///</summary>
		///<param name="UpperLeft">
        ///Upper left position of the bounding box.
        ///</param>
     	///<param name="LowerRight">
        ///Lower right position of the bounding box.
        ///</param>
        public void ZoomByBoundingBox(GpsToolsNET.Position UpperLeft, GpsToolsNET.Position LowerRight)
		{
			m_check_disposed();

			Viewer_ZoomByBoundingBoxPosition(m_handle, UpperLeft.Handle, LowerRight.Handle);
			m_check_err();
		}

		///<summary>
        ///Zooms to the supplied bounding box.
        ///</summary>
		///<param name="minX">
        ///Minimum X coordinate.
        ///</param>
     	///<param name="maxX">
        ///Maximum X coordinate.
        ///</param>
        ///<param name="minY">
        ///Minimum Y coordinate.
        ///</param>
        ///<param name="maxY">
        ///Maximum Y coordinate.
        ///</param>
        ///<param name="DatumGridTemplate">
        ///Datum/Grid/Template to use for transformation.
        ///</param>
		public void ZoomByBoundingBox(double minX, double maxX, double minY, double maxY, GpsToolsNET.Position DatumGridTemplate)
		{
			m_check_disposed();

			Viewer_ZoomByBoundingBoxDouble(m_handle, ref minX, ref maxX, ref minY, ref maxY, DatumGridTemplate.Handle);
			m_check_err();
		}

// Events

		private void Map_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
            Point objPoint = m_make_point(e);
            GpsToolsNET.Position objPosition = null;
            bool isObjectDown = false;
            bool isMouseDown = false;
            
            if (m_OnObjectDown != null)
            {
                IDrawObject objDrawObject = m_check_click(objPoint);

                if (objDrawObject != null)
                {
                    int handle = Viewer_Point2Position(m_handle, objPoint.m_handle);
                    objPosition = handle == 0 ? null : new GpsToolsNET.Position(handle);

                    m_OnObjectDown(e.Button, 0, objPosition, objPoint, objDrawObject);
                    isObjectDown = true;
                }
            }

            if (!isObjectDown && m_OnMouseDown != null)
            {
                int handle = Viewer_Point2Position(m_handle, objPoint.m_handle);
                objPosition = handle == 0 ? null : new GpsToolsNET.Position(handle);

                m_OnMouseDown(e.Button, 0, objPosition, objPoint);
                isMouseDown = true;
            }

            // The point is disposed only when no handler received it. Once a handler gets the
            // point, it is left for that handler to keep or dispose.
            if (!isObjectDown && !isMouseDown)
            {
                objPoint.Dispose();
            }
		}

		/// <summary>
		/// Unlike the down and up handlers, the point made here is never disposed by this method.
		/// </summary>
		private void Map_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			if(m_OnMouseMove != null)
			{
				Point objPoint = m_make_point(e);
				
				int handle = Viewer_Point2Position(m_handle, objPoint.m_handle);
                GpsToolsNET.Position objPosition = handle == 0 ? null : new GpsToolsNET.Position(handle);

				m_OnMouseMove(e.Button, 0, objPosition, objPoint);
			}
		}

		/// <summary>
		/// Mirrors Map_MouseDown for the release: object handler first, plain mouse handler only
		/// when no object was hit.
		/// </summary>
		private void Map_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			Point objPoint = m_make_point(e);
            GpsToolsNET.Position objPosition;
            bool isObjectUp = false;
            bool isMouseUp = false;

            if (m_OnObjectUp != null)
			{
				IDrawObject objDrawObject = m_check_click(objPoint);

				if(objDrawObject != null)
				{
                    int handle = Viewer_Point2Position(m_handle, objPoint.m_handle);
                    objPosition = handle == 0 ? null : new GpsToolsNET.Position(handle);

					m_OnObjectUp(e.Button, 0, objPosition, objPoint, objDrawObject);
                    isObjectUp = true;
				}
			}

            if (!isObjectUp && m_OnMouseUp != null)
            {
                int handle = Viewer_Point2Position(m_handle, objPoint.m_handle);
                objPosition = handle == 0 ? null : new GpsToolsNET.Position(handle);

                m_OnMouseUp(e.Button, 0, objPosition, objPoint);
                isMouseUp = true;
            }

            if (!isObjectUp && !isMouseUp)
            {
                objPoint.Dispose();
            }
		}

        /// <summary>
        /// Returns the top draw object under the point, or null when nothing is hit.
        /// </summary>
        private IDrawObject m_check_click(Point objPoint)
		{
			int objectType = 0;
			int object_handle = Viewer_GetByPoint(m_handle, objPoint.m_handle, ref objectType);

			return m_make_object(object_handle, (ObjectType)objectType);
		}

		/// <summary>
		/// Adds the viewer's left and top to the mouse coordinates, turning control coordinates
		/// into the viewer's coordinate space. For example, a left of 100 and a click at e.X = 20
		/// gives x = 120.
		/// </summary>
		private Point m_make_point(System.Windows.Forms.MouseEventArgs e)
		{
			return new Point(Viewer_GetLeft(m_handle) + e.X, Viewer_GetTop(m_handle) + e.Y);
		}

        /// <summary>
        /// If any OnDraw handler is attached, the map is drawn into an off-screen bitmap first.
        /// Handlers draw over it there, and the result is copied to the screen in one step. Without
        /// handlers, the native renderer draws directly; the zero hdc lets it pick its own target.
        /// </summary>
        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            // After disposal there is no native viewer to draw, so the control just shows a white
            // area.
            if (m_disposed)
            {
                e.Graphics.Clear(System.Drawing.Color.White);
                return;
            }

            if (m_ControlDraw != null)
            {
                Bitmap backBuffer = new Bitmap(Width, Height);
                Graphics backBufferGraphics = System.Drawing.Graphics.FromImage(backBuffer);
                try
                {
                    // The native renderer draws through the bitmap's HDC. The handle is passed as
                    // an int, the same width as the P/Invoke signature. The HDC is released before
                    // the handlers run, since GDI+ refuses drawing on a Graphics whose HDC is held.
                    IntPtr backBufferHdc = backBufferGraphics.GetHdc();
                    Viewer_OnDraw(m_handle, 0, 0, Width, Height, (int)backBufferHdc);
                    backBufferGraphics.ReleaseHdc(backBufferHdc);

                    m_ControlDraw(this, backBufferGraphics);

                    e.Graphics.DrawImage(backBuffer, 0, 0);
                }
                finally
                {
                    // Disposing the Graphics also releases an HDC still held after a throw.
                    backBufferGraphics.Dispose();
                    backBuffer.Dispose();
                }
            }
            else
            {
                Viewer_OnDraw(m_handle, 0, 0, Width, Height, 0);
            }
        }

        /// <summary>
        /// Left empty so the background is not erased before each paint. The map fills the whole
        /// control on every paint, and erasing would only make it flicker.
        /// </summary>
        protected override void OnPaintBackground(System.Windows.Forms.PaintEventArgs e)
        {
            // do nothing
        }

		/// <summary>
		/// Gets the native handle from a wrapper by its ObjectType. A null object, or an unlisted
		/// type, gives 0, which the native calls take as "none".
		/// </summary>
		internal static int m_get_draw_object_handle(IDrawObject objDrawObject)
		{
			if (objDrawObject != null)
			{
				switch (objDrawObject.ObjectType)
				{
                    case ObjectType.DOBJECT_ICON:
                        return ((Icon)objDrawObject).m_handle;
					case ObjectType.DOBJECT_LINE:
						return ((Line)objDrawObject).m_handle;
					case ObjectType.DOBJECT_ELLIPSE:
						return ((Ellipse)objDrawObject).m_handle;
					case ObjectType.DOBJECT_RECTANGLE:
						return ((Rectangle)objDrawObject).m_handle;
					case ObjectType.DOBJECT_LABEL:
						return ((Label)objDrawObject).m_handle;
					case ObjectType.DOBJECT_MAP_SHAPE:
						return ((MapShape)objDrawObject).m_handle;
					case ObjectType.DOBJECT_MAP_SHAPE_FILE:
						return ((MapShapeFile)objDrawObject).m_handle;
					default:
						return 0;
				}
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Wraps a native object handle in the managed class that matches its type. A zero handle,
		/// or an unknown type, gives null.
		/// </summary>
		internal static IDrawObject m_make_object(int object_handle, ObjectType object_type)
		{
			IDrawObject objDrawObject = null;

			if (object_handle != 0)
			{
				switch(object_type)
				{
                    case ObjectType.DOBJECT_ICON:
                        objDrawObject = new Icon(object_handle);
                        break;
					case ObjectType.DOBJECT_LINE:
						objDrawObject = new Line(object_handle);
						break;
					case ObjectType.DOBJECT_ELLIPSE:
						objDrawObject = new Ellipse(object_handle);
						break;
					case ObjectType.DOBJECT_RECTANGLE:
						objDrawObject = new Rectangle(object_handle);
						break;
					case ObjectType.DOBJECT_LABEL:
						objDrawObject = new Label(object_handle);
						break;
					case ObjectType.DOBJECT_MAP_SHAPE:
						objDrawObject = new MapShape(object_handle);
						break;
					case ObjectType.DOBJECT_MAP_SHAPE_FILE:
						objDrawObject = new MapShapeFile(object_handle);
						break;
				}
			}
			return objDrawObject;
		}

        /// <summary>
        /// Lock-guarded accessor for the stop flag. Close writes it on the UI thread, and the
        /// refresh worker reads it on a pool thread.
        /// </summary>
        private bool Terminated
        {
            get
            {
                bool retVal = false;
                lock (m_syncObject)
                {
                    retVal = m_bTerminated;
                }
                return retVal;
            }
            set
            {
                lock (m_syncObject)
                {
                    m_bTerminated = value;
                }
            }
        }

        /// <summary>
        /// Worker loop run on a thread-pool thread for the control's lifetime. It blocks on the
        /// native refresh object and marshals each signal to the UI thread, where the control
        /// repaints. The loop ends when Terminated is set by Close, or when Invoke throws, for
        /// example after the control's window is gone.
        /// </summary>
        private void m_runInvoke(object obj)
        {
            // This runs on a pool thread, where a throw would end the process. A map disposed
            // before the worker started has nothing left to refresh.
            if (m_disposed)
                return;

            EventHandler refresh_handler = new EventHandler(Map_OnInvoke);
            EventHandler draw_complete_handler = new EventHandler(Map_OnDrawComplete);

            Refresh objRefresh = new Refresh((int)obj);

            while (!Terminated)
            {
                // Blocks until the native renderer signals that there is something new to show.
                // Terminated is checked again after the wait because Close may have run while this
                // thread was blocked.
                objRefresh.Wait();

                if (!Terminated)
                {
                    try
                    {
                        // Invoke runs Refresh on the UI thread, because a control must not be
                        // repainted from a pool thread. Any exception ends the worker, since it
                        // most likely means the control can no longer be invoked.
                        Invoke(refresh_handler);
                        Thread.Sleep(0);
                    }
                    catch
                    {
                        break;
                    }

                    // OnDrawComplete is raised only after the synchronous Refresh above has
                    // finished. This keeps the documented order: the control is refreshed before
                    // the event runs.
                    if (!Terminated && objRefresh.IsComplete && m_OnDrawComplete != null)
                    {
                        try
                        {
                            Invoke(draw_complete_handler);
                            Thread.Sleep(0);
                        }
                        catch
                        {
                            break;
                        }
                    }
                    // Release is called only on the path that handled a signal. A break out of a
                    // catch skips it, and so does a Close that ran meanwhile: Dispose deletes the
                    // viewer under the same lock.
                    lock (m_syncObject)
                    {
                        if (!m_bTerminated)
                            objRefresh.Release();
                    }
                }
            }
        }
	
		/// <summary>
		/// Forwards to the error object, which reports the last native error. This requires a
		/// constructor that created the viewer, so m_error is set.
		/// </summary>
		private void m_check_err()
		{
			m_error.m_check_err();
		}

        private void Map_OnInvoke(object sender, EventArgs e)
        {
            Refresh();
        }

        private void Map_OnDrawComplete(object sender, EventArgs e)
        {
            if (m_OnDrawComplete != null)
            {
                m_OnDrawComplete(this, e);
            }
        }

    }
}
