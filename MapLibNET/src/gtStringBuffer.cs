/*
 * Growable byte buffer that collects text from numbers, gtString objects, raw byte pointers and
 * single bytes. Each append path ends either in the byte loops here or in Append(gtString, int,
 * int), and calls EnsureCapacity before writing so m_pData stays at least m_iLength bytes long.
 * Temporary gtString objects made along the way are released after use, skipping __dtor once
 * process shutdown has begun. Most public methods first clear any earlier error, so a failure does
 * not carry into the next call.
 */
using System;

namespace MapLibNET
{
	internal partial class gtStringBuffer : gtObject
	{
		/// <summary>
		/// Holds m_iLength used bytes out of m_iCapacity allocated; the append paths write no
		/// terminating zero.
		/// </summary>
		private unsafe sbyte* m_pData;
		private int m_iLength;
		private int m_iCapacity;
		/// <summary>
		/// Within this class it is only ever set to 0, by ResetRead.
		/// </summary>
		private int m_iReadIndex;
		/// <summary>
		/// Keeps the allocation and capacity; only the length and read position go back to zero, so
		/// the next append overwrites the old bytes.
		/// </summary>
		public override void Close()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			this.m_iLength = 0;
			this.ResetRead();
		}
		public virtual void Clear()
		{
			this.Close();
		}
		public virtual void Append(double dblNumber, int iDecimals)
		{
			gtString pString = new gtString(dblNumber, iDecimals);
			this.Append(pString);
			if ((pString != null) && (!Environment.HasShutdownStarted) && (pString.ReleaseObject() == 0))
			{
				pString.__dtor();
			}
		}
		public virtual void Append(int number, int @base)
		{
			this.Append(number, @base, -1);
		}
		public virtual void Append(int number)
		{
			this.Append(number, 10, -1);
		}
		/// <summary>
		/// Writes number in the given base (2, 8, 10 or 16, upper-case digits); a width above the
		/// digit count pads with leading zeros, -1 writes the digits only.
		/// </summary>
		public virtual void Append(int number, int @base, int width)
		{
			// Convert.ToString accepts only bases 2, 8, 10 and 16 and writes negative numbers in
			// the non-decimal bases as two's complement; for example 255 in base 16 with width 4
			// gives FF, then 00FF.
			string digits = Convert.ToString(number, @base).ToUpperInvariant();
			if (width > digits.Length)
			{
				digits = digits.PadLeft(width, '0');
			}
			gtString pString = new gtString(digits);
			this.Append(pString);
			if ((pString != null) && (!Environment.HasShutdownStarted) && (pString.ReleaseObject() == 0))
			{
				pString.__dtor();
			}
		}
		public virtual void Append(gtObject obj)
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			if (obj != null)
			{
				// The object's text form is appended, then the returned string reference is
				// released.
				gtString pString = obj.GetString();
				if (pString != null)
				{
					this.Append(pString, (int)pString.Len());
					if ((pString != null) && (!Environment.HasShutdownStarted) && (pString.ReleaseObject() == 0))
					{
						pString.__dtor();
					}
				}
			}
		}
		public unsafe virtual void Append(sbyte* @string)
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			if (@string != null)
			{
				sbyte inChar;
				// Copies up to the first zero byte, asking for one more byte of capacity before
				// each write.
				for (inChar = *@string; inChar != 0; inChar = *(++@string))
				{
					this.EnsureCapacity(this.m_iLength + 1);
					this.m_pData[this.m_iLength] = inChar;
					this.m_iLength++;
				}
			}
		}
		public unsafe virtual void Append(gtString @string, int offset, int totalLength)
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			// Nothing is appended unless 0 <= offset <= totalLength, totalLength > 0 and the
			// string is present.
			if (((offset <= totalLength) && (offset >= 0)) && (totalLength > 0) && (@string != null))
			{
				int pos, length, endPos;
				int stringLen = @string.Len();
				// totalLength acts as an end position clipped to the string length: for "abcdef",
				// offset 2 with totalLength 4 copies "cd", while totalLength 10 copies "cdef".
				if (totalLength > stringLen)
				{
					length = stringLen - offset;
				}
				else
				{
					length = totalLength - offset;
				}
				// Growing from m_iCapacity rather than m_iLength still covers the copy, because
				// m_iLength never exceeds m_iCapacity.
				this.EnsureCapacity(this.m_iCapacity + length);
				pos = offset;
				endPos = offset + length;
				// A zero or negative length, as when offset lies past the string end, skips the
				// copy.
				if (offset < endPos)
				{
					do
					{
						this.m_pData[this.m_iLength] = @string.GetChar(pos);
						this.m_iLength++;
						pos++;
					} while (pos < endPos);
				}
			}
		}
		public unsafe virtual void Append(sbyte* @string, int length)
		{
			gtString pString = new gtString(@string, length);
			this.Append(pString);
			if ((pString != null) && (!Environment.HasShutdownStarted) && (pString.ReleaseObject() == 0))
			{
				pString.__dtor();
			}
		}
		public virtual void Append(gtString @string, int length)
		{
			this.Append(@string, 0, length);
		}
		public virtual void Append(gtString @string)
		{
			if (@string != null)
			{
				this.Append(@string, (int)@string.Len());
			}
		}
		public unsafe virtual void Append(sbyte c)
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			this.EnsureCapacity(this.m_iLength + 1);
			this.m_pData[this.m_iLength] = c;
			this.m_iLength++;
		}
		public unsafe virtual void EnsureCapacity(int capacity)
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			// Growth is at least 16 bytes: from capacity 0 a request for 1 gives 16, while from 16
			// a request for 40 gives exactly 40. Only the m_iLength used bytes move into the new
			// block before the old one is freed.
			if (capacity > this.m_iCapacity)
			{
				int pos, newCapacity;
				if (capacity > this.m_iCapacity + 16)
				{
					newCapacity = capacity;
				}
				else
				{
					newCapacity = this.m_iCapacity + 16;
				}
				sbyte* pTemp = (sbyte*)Module.@new((uint)newCapacity);
				pos = 0;
				if (0 < this.m_iLength)
				{
					do
					{
						pTemp[pos] = this.m_pData[pos];
						pos++;
					} while (pos < this.m_iLength);
				}
				if (this.m_pData != null)
				{
					Module.delete(this.m_pData);
					this.m_pData = null;
				}
				this.m_pData = pTemp;
				this.m_iCapacity = newCapacity;
			}
		}
		public unsafe virtual void Reverse()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			int pos = 0;
			// Swaps pairs from the two ends inward; for length 5 it swaps 0 with 4 and 1 with 3
			// and leaves the middle byte in place.
			if (0 < this.m_iLength / 2)
			{
				// mirror_pos equals -1 - pos, so m_iLength + mirror_pos is the same index as
				// m_iLength - pos - 1.
				int mirror_pos = -1;
				do
				{
					sbyte a = this.m_pData[pos];
					this.m_pData[pos] = this.m_pData[this.m_iLength - pos - 1];
					this.m_pData[this.m_iLength + mirror_pos] = a;
					pos++;
					mirror_pos--;
				} while (pos < this.m_iLength / 2);
			}
		}
		public int GetLength()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			return this.m_iLength;
		}
		public void ResetRead()
		{
			this.m_iReadIndex = 0;
		}
		public override unsafe gtString GetString()
		{
			if (this.m_err_num != 0)
			{
				this.m_clear_err0();
			}
			// Built from the used length only, so spare capacity bytes are left out.
			return new gtString(this.m_pData, this.m_iLength);
		}
		public void __dtor()
		{
			// Only suppresses finalization of this object.
			GC.SuppressFinalize(this);
		}
	}
}
