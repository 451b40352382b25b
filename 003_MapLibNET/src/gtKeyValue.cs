using System;

namespace MapLibNET
{
	internal class gtKeyValue : gtObject
	{
		private gtString m_strKey;
		private unsafe sbyte* m_pValue;
		private int m_iValueSize;
		public gtString GetKey()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			if (this.m_strKey != null)
			{
				this.m_strKey.AddReference();
			}
			return this.m_strKey;
		}
		public unsafe sbyte* GetValue()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			return this.m_pValue;
		}
		public int GetValueSize()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			return this.m_iValueSize;
		}
		public unsafe void SetValue(sbyte* pValue, int iValueSize)
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			if (this.m_pValue != null)
			{
				Module.delete(this.m_pValue);
				this.m_pValue = null;
			}
			sbyte* newValue = (sbyte*)(void*)(Module.@new((uint)iValueSize));
			this.m_pValue = newValue;
			Module.gt_memcpy(this.m_pValue, pValue, (uint)iValueSize);
			this.m_iValueSize = iValueSize;
		}
		public void __dtor()
		{
			GC.SuppressFinalize(this);
			this.Finalize();
		}
	}
}
