/*
 * Wraps a ManualResetEvent that starts unsignaled, optionally tagged with a source handle and a
 * type. If a constructor throws, __dtor runs on the partly built object. WaitTimeout blocks
 * callers on the event.
 */
using System.Runtime.InteropServices;
using System.Threading;

namespace MapLibNET
{
	internal partial class gtEvent : gtObject
	{

		public gtEvent(int source_handle, int type)
		{
			bool ctor_completed = false;
			try
			{
				m_source = 0;
				m_type = 0;
				m_event = new ManualResetEvent(initialState: false);
				m_source = source_handle;
				m_type = type;
				ctor_completed = true;
			}
			finally
			{
				if (!ctor_completed)
				{
					__dtor();
				}
			}
		}

		public gtEvent()
		{
			bool ctor_completed = false;
			try
			{
				m_source = 0;
				m_type = 0;
				m_event = new ManualResetEvent(initialState: false);
				ctor_completed = true;
			}
			finally
			{
				if (!ctor_completed)
				{
					__dtor();
				}
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WaitTimeout(int timeout)
		{
			// Returns true only if the event is signaled within timeout milliseconds. The event
			// starts unsignaled, so this waits until something sets it.
			return m_event.WaitOne(timeout);
		}

		public void __dtor()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
