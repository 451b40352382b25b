/*
 * Stores a key, a value buffer and its byte size. Reading the size first clears any error left
 * from an earlier call.
 */
using System;

namespace MapLibNET
{
	internal partial class gtKeyValue : gtObject
	{
		private gtString m_strKey;
		private unsafe sbyte* m_pValue;
		private int m_iValueSize;
		public int GetValueSize()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			return this.m_iValueSize;
		}
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
