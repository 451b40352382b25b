using System.Runtime.InteropServices;
using System.Threading;

namespace MapLibNET
{
	internal class gtEvent : gtObject
	{
		private bool m_state;

		private ManualResetEvent m_event;

		private int m_source;

		private int m_type;

		/// <summary>
		/// The event starts unsignalled; source and type are only tags kept for the caller.
		/// </summary>
		public gtEvent(int source_handle, int type)
		{
			bool flag = false;
			try
			{
				m_source = 0;
				m_type = 0;
				// The ManualResetEvent stays signalled until Reset, so one Set releases every
				// waiter.
				m_event = new ManualResetEvent(initialState: false);
				m_source = source_handle;
				m_type = type;
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					om();
				}
			}
		}

		public gtEvent()
		{
			bool flag = false;
			try
			{
				m_source = 0;
				m_type = 0;
				m_event = new ManualResetEvent(initialState: false);
				flag = true;
			}
			finally
			{
				if (!flag)
				{
					om();
				}
			}
		}

		public void Set()
		{
			m_event.Set();
		}

		public void Reset()
		{
			m_event.Reset();
		}

		public void Wait()
		{
			m_event.WaitOne();
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool WaitTimeout(int timeout)
		{
			// Returns false when the timeout ran out before a signal arrived.
			return m_event.WaitOne(timeout);
		}

		public void SetSourceHandle(int handle)
		{
			m_source = handle;
		}

		public int GetSourceHandle()
		{
			return m_source;
		}

		public void SetType(int type)
		{
			m_type = type;
		}

		public int GetType()
		{
			return m_type;
		}

		public nint GetNativeHandle()
		{
			return m_event.Handle;
		}

		public ManualResetEvent GetNETObject()
		{
			return m_event;
		}

		private void m_init()
		{
			m_source = 0;
			m_type = 0;
			m_event = new ManualResetEvent(initialState: false);
		}

		public void ot()
		{
			System.GC.SuppressFinalize(this);
		}
	}
}
