/*
 * Wraps a native map library that holds map data and icon data, reached through an integer handle
 * that is only adopted here, never created. Lookups by index or name, and creation of new map
 * data, return a new MapData or IconData wrapper around the handle the native side returns, or
 * null when that handle is zero. Removal passes the item's own handle back to the library. Every
 * public member first rejects a disposed wrapper and, after the native call, hands error checking
 * to the Error object built from the library's error handle.
 */
using System; 
using System.Runtime.InteropServices; 

namespace GpsViewNET { 

	public class MapLib { 
		// my object dispose state.
		private bool m_disposed;
		internal int m_handle;

		private Error m_error;

		[DllImport ("GpsLibCE", EntryPoint = "MapLib_Delete")]
		private static extern void MapLib_Delete(int handle);
		[DllImport ("GpsLibCE", EntryPoint = "MapLib_GetErrHandle")] 
		private static extern int MapLib_GetErrHandle(int handle);

		/// <summary>
		/// CharSet.Unicode marshals the name as a UTF-16 string.
		/// </summary>
		[DllImport ("GpsLibCE", EntryPoint = "MapLib_NewMap", 
			 CharSet = CharSet.Unicode)] 
		private static extern int MapLib_NewMap(int handle, string name);

		[DllImport ("GpsLibCE", EntryPoint = "MapLib_RemoveMap")] 
		private static extern void MapLib_RemoveMap(int handle, int map);

		[DllImport ("GpsLibCE", EntryPoint = "MapLib_GetMapByIndex")] 
		private static extern int MapLib_GetMapByIndex(int handle,
			int index );

		[DllImport ("GpsLibCE", EntryPoint = "MapLib_GetMapByName",
			 CharSet = CharSet.Unicode)] 
		private static extern int MapLib_GetMapByName(int handle, string name);

		[DllImport ("GpsLibCE", EntryPoint = "MapLib_GetMapCount")] 
		private static extern int MapLib_GetMapCount(int handle);



		[DllImport ("GpsLibCE", EntryPoint = "MapLib_RemoveIcon")] 
		private static extern void MapLib_RemoveIcon(int handle, 
			int icon );

		[DllImport ("GpsLibCE", EntryPoint = "MapLib_GetIconByIndex")] 
		private static extern int MapLib_GetIconByIndex(int handle, 
			int index );

		[DllImport ("GpsLibCE", EntryPoint = "MapLib_GetIconByName", 
			   CharSet = CharSet.Unicode)] 
		private static extern int MapLib_GetIconByName(int handle, 
			string name );

		[DllImport ("GpsLibCE", EntryPoint = "MapLib_GetIconCount")] 
		private static extern int MapLib_GetIconCount(int handle);
		


		/// <summary>
		/// Binds the Error wrapper right away, so the error handle is fetched once for the
		/// wrapper's whole life.
		/// </summary>
		internal MapLib (int handle) {
			m_handle = handle;
			m_error = new Error(MapLib_GetErrHandle(m_handle));
		}
		// destructor.
		~MapLib () {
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
				// The native MapLib is deleted on both the Dispose and finalizer paths. The flag
				// and the zeroed handle prevent a second delete.
				MapLib_Delete (m_handle); m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed() {
			if (m_disposed) {
				throw new ObjectDisposedException("MapLib");
			}
		}

		public void Delete(MapData objMapData) {
			m_check_disposed();
 			MapLib_RemoveMap(m_handle, objMapData.m_handle); 
			m_check_err();
		}

		/// <summary>
		/// Each call builds a new wrapper, so two lookups of the same map give different .NET
		/// objects, and reference equality does not show they name the same native map.
		/// </summary>
		public MapData GetMapDataByIndex(int Index) {
			m_check_disposed();
			int ret_value;
 			ret_value = MapLib_GetMapByIndex(m_handle, Index); 
			// The error check runs before the zero test, so a zero handle becomes null only once
			// the check has returned.
			m_check_err();
			if (ret_value != 0) {
				return new MapData(ret_value);
			} else {
				return null;
			}
		}

		public MapData GetMapDataByName(string Name) {
			m_check_disposed();
			int ret_value;
 			ret_value = MapLib_GetMapByName(m_handle, Name); 
			m_check_err();
			if (ret_value != 0) {
				return new MapData(ret_value);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Returns null rather than a wrapper when the native call hands back handle zero for the
		/// new map and the error check returns normally.
		/// </summary>
		public MapData NewMapData(string Name) {
			m_check_disposed();
			int ret_value;
 			ret_value = MapLib_NewMap(m_handle, Name); 
			m_check_err();
			if (ret_value != 0) {
				return new MapData(ret_value);
			} else {
				return null;
			}
		}

		public int MapDataCount {
			get { m_check_disposed();
 				int ret_value = MapLib_GetMapCount(m_handle); 
				m_check_err();
				return ret_value; 
			} 
		}

		/// <summary>
		/// Removes by handle. The IconData wrapper passed in is not disposed or changed here, so
		/// its m_handle still holds the removed icon's value.
		/// </summary>
		public void Delete(IconData objIconData) {
			m_check_disposed();
 			MapLib_RemoveIcon(m_handle, objIconData.m_handle); 
			m_check_err();
		}

		public IconData GetIconDataByIndex(int Index) {
			m_check_disposed();
			int ret_value;
 			ret_value = MapLib_GetIconByIndex(m_handle, Index); 
			m_check_err();
			if (ret_value != 0) {
				return new IconData(ret_value);
			} else {
				return null;
			}
		}

		public IconData GetIconDataByName(string Name) {
			m_check_disposed();
			int ret_value;
 			ret_value = MapLib_GetIconByName(m_handle, Name); 
			m_check_err();
			if (ret_value != 0) {
				return new IconData(ret_value);
			} else {
				return null;
			}
		}

		/// <summary>
		/// Read fresh from the native library on every access; no count is cached in this wrapper.
		/// </summary>
		public int IconDataCount {
			get { m_check_disposed();
 				int ret_value = MapLib_GetIconCount(m_handle); 
				m_check_err();
				return ret_value; 
			} 
		}







		// error related methods.
		private void m_check_err() {
			m_error.m_check_err();
		}
	}
} 
