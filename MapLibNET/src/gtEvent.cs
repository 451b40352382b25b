/*
 * Wraps a ManualResetEvent with two integer tags, a source handle and a type, which are only
 * stored and returned; Set, Reset and Wait go straight to the event.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace MapLibNET
{
	internal partial class gtEvent : gtObject
	{
		private bool m_state;
		private ManualResetEvent m_event;
		private int m_source;
		private int m_type;
		public void Set()
		{
			this.m_event.Set();
		}
		public void Reset()
		{
			this.m_event.Reset();
		}
		/// <summary>
		/// Blocks with no timeout until Set is called; WaitTimeout is the bounded form.
		/// </summary>
		public void Wait()
		{
			this.m_event.WaitOne();
		}
		public void SetSourceHandle(int handle)
		{
			this.m_source = handle;
		}
		public int GetSourceHandle()
		{
			return this.m_source;
		}
		public void SetType(int type)
		{
			this.m_type = type;
		}
		public int GetType()
		{
			return this.m_type;
		}
		public IntPtr GetNativeHandle()
		{
			return this.m_event.Handle;
		}
		public ManualResetEvent GetNETObject()
		{
			return this.m_event;
		}
		/// <summary>
		/// Creates a new unsignalled event and clears both tags to zero.
		/// </summary>
		private void m_init()
		{
			this.m_source = 0;
			this.m_type = 0;
			this.m_event = new ManualResetEvent(false);
		}

	}
}
