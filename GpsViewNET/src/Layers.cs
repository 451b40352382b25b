/*
 * Wraps a native collection of layers and exposes the count, lookup by index or name, creation,
 * deletion, and reading or setting a layer's index. Layers cross the boundary as their m_handle
 * values, and a returned handle of 0 becomes null instead of a wrapper. Each call checks for
 * disposal first and runs the Error check after the native call. Names are sent as UTF-16 strings.
 */
namespace GpsViewNET
{
	using System;
	using System.Runtime.InteropServices;

	public class Layers
	{
		private bool m_disposed = false;
		[DllImport("GpsLibCE")] private static extern void Layers_Delete(int handle);
		[DllImport("GpsLibCE")] private static extern int Layers_GetErrHandle(int handle);
		[DllImport("GpsLibCE")] private static extern int Layers_GetCount(int handle);
		[DllImport("GpsLibCE")] private static extern void Layers_DeleteLayer(int handle, int layer);
		[DllImport("GpsLibCE")] private static extern int Layers_GetByIndex(int handle, int index);
		[DllImport("GpsLibCE", CharSet = CharSet.Unicode)] private static extern int Layers_GetByName(int handle, string name);
		[DllImport("GpsLibCE", CharSet = CharSet.Unicode)] private static extern int Layers_NewLayer(int handle, string name);
		[DllImport("GpsLibCE")] private static extern int Layers_GetIndex(int handle, int layer);
		[DllImport("GpsLibCE")] private static extern void Layers_SetIndex(int handle, int layer, int index);

		/// <summary>
		/// Handle of the native collection, set to 0 after deletion.
		/// </summary>
		internal int m_handle;
		private Error m_error;

		internal Layers(int handle)
		{
			m_handle = handle;
			m_error = new Error(Layers_GetErrHandle(m_handle));
		}

		~Layers()
		{
			Dispose(false);
		}

		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected void Dispose(bool disposing)
		{
			if (!m_disposed)
			{
				if (disposing)
				{
					m_error = null;
				}

				Layers_Delete(m_handle);
				m_handle = 0;
			}
			m_disposed = true;
		}

		private void m_check_disposed()
		{
			if (m_disposed)
			{
				throw new ObjectDisposedException("Layers");
			}
		}

		public int Count
		{
			get 
			{ 
				m_check_disposed();
				int r = Layers_GetCount(m_handle);
				m_check_err();
				return r;
			}
		}

		public void Delete(Layer objLayer)
		{
			m_check_disposed();
			// Reads the layer's handle directly, so a null Layer throws NullReferenceException
			// before any native call.
			Layers_DeleteLayer(m_handle, objLayer.m_handle);
			m_check_err();
		}

		public Layer GetByIndex(int Index)
		{
			m_check_disposed();
			int h = Layers_GetByIndex(m_handle, Index);
			m_check_err();
			// Handle 0 means no layer was found. Each hit gets a new Layer wrapper, so two calls
			// do not return the same object.
			if (h != 0)
			{
				return new Layer(h);
			}
			return null;
		}

		public Layer GetByName(string Name)
		{
			m_check_disposed();
			// Name is marshalled as UTF-16 because of CharSet.Unicode.
			int h = Layers_GetByName(m_handle, Name);
			m_check_err();
			if (h != 0)
			{
				return new Layer(h);
			}
			return null;
		}

		public Layer NewLayer(string Name)
		{
			m_check_disposed();
			// A handle of 0 from creation becomes null rather than an exception, unless the Error
			// check has already thrown.
			int h = Layers_NewLayer(m_handle, Name);
			m_check_err();
			if (h != 0)
			{
				return new Layer(h);
			}
			return null;
		}

		public int GetIndex(Layer objLayer)
		{
			m_check_disposed();
			int r = Layers_GetIndex(m_handle, objLayer.m_handle);
			m_check_err();
			return r;
		}

		public void SetIndex(Layer objLayer, int Index)
		{
			m_check_disposed();
			// Both arguments go to native code unchecked, and a null Layer fails on the handle
			// read.
			Layers_SetIndex(m_handle, objLayer.m_handle, Index);
			m_check_err();
		}

		private void m_check_err()
		{
			m_error.m_check_err();
		}
	}
}
