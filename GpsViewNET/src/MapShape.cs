/*
 * Wraps a native map shape, a draw object that combines a Shape object with position, offsets,
 * alignment, a background brush and a border pen, and that attaches further draw objects to node
 * ids. Handles of related objects cross the boundary as plain integers. Getters wrap a non-zero
 * handle in a new Brush, Pen, Position or Shape and return null for zero, while setters send the
 * argument's handle, with zero standing for a null brush or pen. Node objects and the node
 * template travel as a handle plus an ObjectType code, which Map helpers decode into a typed
 * IDrawObject or encode from one. Each accessor checks disposal first and error state after the
 * native call.
 */
using System;
using System.Runtime.InteropServices;

namespace GpsViewNET {
	public class MapShape : IDisposable, IDrawObject {
		private bool m_disposed;
		internal int m_handle;
		private Error m_error;

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_Delete")]
		private static extern void MapShape_Delete(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetErrHandle")] 
		private static extern int MapShape_GetErrHandle(int handle);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetID")] 
		private static extern int MapShape_GetID(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetID")] 
		private static extern void MapShape_SetID(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetBackground")] 
		private static extern int MapShape_GetBackground(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetBackground")] 
		private static extern void MapShape_SetBackground(int handle, int brush);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetBorder")] 
		private static extern int MapShape_GetBorder(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetBorder")] 
		private static extern void MapShape_SetBorder(int handle, int pen);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetPosition")] 
		private static extern int MapShape_GetPosition(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetPosition")] 
		private static extern void MapShape_SetPosition(int handle, int position);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetOffsetX")] 
		private static extern int MapShape_GetOffsetX(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetOffsetX")] 
		private static extern void MapShape_SetOffsetX(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetOffsetY")] 
		private static extern int MapShape_GetOffsetY(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetOffsetY")] 
		private static extern void MapShape_SetOffsetY(int handle, int v);


		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetNodeObject")] 
		private static extern int MapShape_GetNodeObject (int handle, int node_id, ref int type);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetNodeObject")] 
		private static extern void MapShape_SetNodeObject (int handle, int node_id, int in_draw_object, int in_type);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetNodeTemplate")] 
		private static extern int MapShape_GetNodeTemplate (int handle, ref int type);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetNodeTemplate")]
		private static extern void MapShape_SetNodeTemplate (int handle, int in_draw_object, int in_type);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetShape")] 
		private static extern int MapShape_GetShape(int handle);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetAlignX")] 
		private static extern int MapShape_GetAlignX(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetAlignX")] 
		private static extern void MapShape_SetAlignX(int handle, int v);

		[DllImport ("GpsLibCE", EntryPoint = "MapShape_GetAlignY")] 
		private static extern int MapShape_GetAlignY(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapShape_SetAlignY")] 
		private static extern void MapShape_SetAlignY(int handle, int v);

		/// <summary>
		/// Only built from an existing native handle; the Error wrapper is bound here, once.
		/// </summary>
		internal MapShape(int handle) {
			m_handle = handle;
			m_error = new Error(MapShape_GetErrHandle(m_handle));
		}

		~MapShape() {
			Dispose(false);
		}

		public void Dispose() {
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose (bool disposing) {
			if (!m_disposed) {
				if (disposing) {
					m_error = null;
				}
				MapShape_Delete (m_handle); m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed() {
			if (m_disposed) {
				throw new ObjectDisposedException("MapShape");
			}
		}

		/// <summary>
		/// Constant type tag that SetNodeObject and the NodeTemplate setter send as the type code
		/// when a shape is stored on another shape; it skips the disposal check, so it still
		/// answers after Dispose.
		/// </summary>
		public ObjectType ObjectType {
			get { return GpsViewNET.ObjectType.DOBJECT_MAP_SHAPE; }
		}

		public int ID {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetID (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				MapShape_SetID (m_handle, value);
				this.m_check_err();
			}
		}

		public GpsToolsNET.Position Position {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetPosition (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				}
				return new GpsToolsNET.Position (ret_value); }
			set {
				m_check_disposed();
				MapShape_SetPosition (m_handle, value.Handle);
				this.m_check_err();
			}
		}

		public int OffsetX {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetOffsetX (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				MapShape_SetOffsetX (m_handle, value);
				this.m_check_err();
			}
		}

		public int OffsetY {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetOffsetY (m_handle);
				this.m_check_err();
				return ret_value;
			}
			set {
				m_check_disposed();
 				MapShape_SetOffsetY (m_handle, value);
				this.m_check_err();
			}
		}

		/// <summary>
		/// Each read makes a new Brush wrapper around the handle the shape returns, so repeated
		/// reads give distinct objects.
		/// </summary>
		public Brush Background {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetBackground (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				} else {
					return new Brush (ret_value);
				}
			}
			// A null brush is sent as handle 0.
			set {
				m_check_disposed();
 				MapShape_SetBackground (m_handle, value != null ? value.m_handle : 0);
				this.m_check_err();
			}
		}


		public Pen Border {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetBorder (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				} else {
					return new Pen (ret_value);
				}
			}
			set {
				m_check_disposed();
 				MapShape_SetBorder (m_handle, value != null ? value.m_handle : 0);
				this.m_check_err();
			}
		}

		/// <summary>
		/// Read-only here; only a getter is imported for the shape.
		/// </summary>
		public GpsShapeNET.Shape Shape {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetShape (m_handle);
				this.m_check_err();
				if (ret_value == 0) {
					return null;
				}
				return new GpsShapeNET.Shape (ret_value); }
		}

		public IDrawObject NodeTemplate {
			get {
				m_check_disposed();
				// The native call writes the template's type code into ret_type. It starts at 0
				// because a ref argument must be definitely assigned before the call.
				int ret_type = 0;
				int ret_value = MapShape_GetNodeTemplate (m_handle, ref ret_type);
				this.m_check_err();
				// Both the handle and the type code go to Map.m_make_object, which picks the
				// wrapper; the cast itself accepts any integer.
				return Map.m_make_object (ret_value, (ObjectType)ret_type); }
			set {
				m_check_disposed();
				int v_type;
				// A null template is sent as type 0, together with whatever handle
				// Map.m_get_draw_object_handle gives for null. Otherwise the code comes from the
				// object's own ObjectType, for example DOBJECT_RECTANGLE cast to int for a
				// Rectangle.
				if (value == null) {
					v_type = 0;
				}
				else {
					v_type = (int)value.ObjectType;
				}
				MapShape_SetNodeTemplate (m_handle, Map.m_get_draw_object_handle(value), v_type);
				this.m_check_err();
			}
		}

		/// <summary>
		/// Cast to and from int with no range check, like the other enum properties.
		/// </summary>
		public AlignType AlignX {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetAlignX (m_handle);
				this.m_check_err();
				return (AlignType)ret_value; }
			set {
				m_check_disposed();
 				MapShape_SetAlignX (m_handle, (int)value);
				this.m_check_err();
			}
		}

		public AlignType AlignY {
			get {
				m_check_disposed();
				int ret_value = MapShape_GetAlignY (m_handle);
				this.m_check_err();
				return (AlignType)ret_value; }
			set {
				m_check_disposed();
 				MapShape_SetAlignY (m_handle, (int)value);
				this.m_check_err();
			}
		}

		/// <summary>
		/// Returns the draw object attached to the given node id, rebuilt from the handle and type
		/// code the native side reports. v_type starts at 0 for the same ref rule as the template
		/// getter.
		/// </summary>
		public IDrawObject GetNodeObject (int NodeID) {
			m_check_disposed();
			int v_type = 0;
			int ret_value = MapShape_GetNodeObject (m_handle, NodeID, ref v_type);
			this.m_check_err();
			return Map.m_make_object (ret_value, (ObjectType)v_type); 
		}
		/// <summary>
		/// Sends the object's handle together with its type code, the same pair GetNodeObject
		/// decodes; a null object sends type 0.
		/// </summary>
		public void SetNodeObject (int NodeID, IDrawObject objDrawObject) {
			m_check_disposed();
			int v_type;
			if (objDrawObject != null) {
				v_type = (int)objDrawObject.ObjectType;
			}
			else {
				v_type = 0;
			}				  
			MapShape_SetNodeObject (m_handle, NodeID, Map.m_get_draw_object_handle (objDrawObject), v_type);
			this.m_check_err();
		}

		// error related methods.
		private void m_check_err() {
			m_error.m_check_err();
		}
	}
}
