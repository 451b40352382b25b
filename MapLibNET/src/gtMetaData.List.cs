/*
 * Keeps metadata as key-value entries in a linked list and reports their count, entries by
 * position and their total stored size. Each entry counts as an 8-byte header (two ints: key
 * length and value length), then the key bytes and the value bytes. SetMetaData replaces the value
 * of an entry with the same name, or inserts a new entry if there is none.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
	internal partial class gtMetaData : gtObject
	{
		private gtLinkedList m_listMetaData;
		/// <summary>
		/// Walks the list with First/Next and releases each item it gets. For example, key "abc"
		/// (3) with a 10-byte value adds 8 + 10 + 3 = 21. Entries without a key add nothing.
		/// </summary>
		public int GetTotalMetaDataSize()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			gtKeyValue pMetaData;
			int total_size = 0;
			pMetaData = (gtKeyValue)this.m_listMetaData.First();
			if (pMetaData != null)
			{
				do
				{
					if (pMetaData != null)
					{
						gtString key = pMetaData.GetKey();
						if (key != null)
						{
							total_size = pMetaData.GetValueSize() + total_size + 8;
							total_size = key.Len() + total_size;
							if ((key != null) && (!Environment.HasShutdownStarted) && (key.ReleaseObject() == 0))
							{
								key.__dtor();
							}
						}
						if ((pMetaData != null) && (!Environment.HasShutdownStarted) && (pMetaData.ReleaseObject() == 0))
						{
							pMetaData.__dtor();
						}
					}
					pMetaData = (gtKeyValue)this.m_listMetaData.Next();
				} while (pMetaData != null);
			}
			return total_size;
		}
		public gtKeyValue GetMetaData(int index)
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			// The list counts from 1, so index 1 is the first entry; the caller gets the reference
			// the list hands out.
			gtObject meta_entry = this.m_listMetaData.GetByIndex(index);
			this.m_copy_err(this.m_listMetaData);
			return (gtKeyValue)meta_entry;
		}
		public int GetCount()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			int result = this.m_listMetaData.Count();
			this.m_copy_err(this.m_listMetaData);
			return result;
		}
		public unsafe void SetMetaData(gtString strName, sbyte* pBuffer, int iBufferSize)
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			gtKeyValue pMetaData = this.GetMetaData(strName);
			if ((this.m_copy_err(pMetaData) == 0) && (pMetaData != null))
			{
				pMetaData.SetValue(pBuffer, iBufferSize);
				if (!Environment.HasShutdownStarted)
				{
					if (pMetaData.ReleaseObject() == 0)
					{
						pMetaData.__dtor();
					}
					pMetaData = null;
				}
				this.m_copy_err(pMetaData);
			}
			else
			{
				// The list is expected to keep its own reference, so the local one is dropped
				// after Insert.
				pMetaData = new gtKeyValue(strName, pBuffer, iBufferSize);
				this.m_listMetaData.Insert(pMetaData);
				if ((pMetaData != null) && (!Environment.HasShutdownStarted))
				{
					if (pMetaData.ReleaseObject() == 0)
					{
						pMetaData.__dtor();
					}
					pMetaData = null;
				}
				this.m_copy_err(this.m_listMetaData);
			}
			if ((pMetaData != null) && (!Environment.HasShutdownStarted) && (pMetaData.ReleaseObject() == 0))
			{
				pMetaData.__dtor();
			}
		}
		public void __dtor()
		{
			GC.SuppressFinalize(this);
		}
	}
}
