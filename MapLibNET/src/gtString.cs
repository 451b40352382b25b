using System;
using System.Globalization;
using System.Text;

namespace MapLibNET
{
    /// <summary>
    /// Reference-counted ANSI string: the text is kept NUL-terminated in natively allocated memory,
    /// so CharString can hand it to code that takes sbyte*. Released with ReleaseObject and, at a
    /// count of 0, __dtor.
    /// </summary>
    internal class gtString : gtObject
    {
        private unsafe sbyte* m_pData;
        private int m_iLength;

        public gtString(string s)
        {
            m_set(s);
        }

        public unsafe gtString(sbyte* s)
        {
            int len = 0;
            if (s != null)
            {
                while (s[len] != 0)
                {
                    len++;
                }
            }
            m_set(s, len);
        }

        public unsafe gtString(sbyte* s, int length)
        {
            m_set(s, length);
        }

        public unsafe gtString(gtString s)
        {
            m_set(s.m_pData, s.m_iLength);
        }

        /// <summary>
        /// The number written with a fixed count of decimals: (51.5, 2) gives "51.50".
        /// </summary>
        public gtString(double v, int decimals)
        {
            m_set(v.ToString("F" + decimals.ToString(), CultureInfo.InvariantCulture));
        }

        public gtString(int v)
        {
            m_set(v.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// An angle in degrees, minutes and seconds. Format 0: 51°30'26.00"N (the label is left out
        /// when it is 0); format 1 (latitude): 51 30 26.00; format 2 (longitude, three-digit
        /// degrees): 000 07 39.00.
        /// </summary>
        public gtString(short deg, short min, double sec, sbyte label, int format)
        {
            string s = sec.ToString("00.00", CultureInfo.InvariantCulture);
            switch (format)
            {
                case 1:
                    s = deg.ToString("00") + " " + min.ToString("00") + " " + s;
                    break;
                case 2:
                    s = deg.ToString("000") + " " + min.ToString("00") + " " + s;
                    break;
                default:
                    s = deg.ToString() + "\u00b0" + min.ToString("00") + "'" + s + "\"";
                    if (label != 0)
                    {
                        s += (char)label;
                    }
                    break;
            }
            m_set(s);
        }

        /// <summary>
        /// Length in bytes, without the closing NUL.
        /// </summary>
        public short Len()
        {
            return (short)m_iLength;
        }

        /// <summary>
        /// The string's own NUL-terminated buffer; it lives as long as this object.
        /// </summary>
        public unsafe sbyte* CharString()
        {
            return m_pData;
        }

        /// <summary>
        /// The byte at pos, or 0 past the end.
        /// </summary>
        public unsafe sbyte GetChar(int pos)
        {
            if (pos < 0 || pos >= m_iLength)
            {
                return 0;
            }
            return m_pData[pos];
        }

        /// <summary>
        /// Reads the leading number the way atof does: "51.5N" gives 51.5, text without one gives 0.
        /// </summary>
        public double ToDouble()
        {
            string s = NETGetString().Trim();
            int end = 0;
            while (end < s.Length && ("+-.0123456789eE".IndexOf(s[end]) >= 0))
            {
                end++;
            }
            while (end > 0)
            {
                double v;
                if (double.TryParse(s.Substring(0, end), NumberStyles.Float, CultureInfo.InvariantCulture, out v))
                {
                    return v;
                }
                end--;
            }
            return 0.0;
        }

        /// <summary>
        /// Reads the leading whole number the way atoi does: "33U" gives 33, text without one gives 0.
        /// </summary>
        public int ToInt()
        {
            string s = NETGetString().TrimStart();
            int i = 0;
            bool negative = false;
            if (i < s.Length && (s[i] == '-' || s[i] == '+'))
            {
                negative = s[i] == '-';
                i++;
            }
            int v = 0;
            while (i < s.Length && s[i] >= '0' && s[i] <= '9')
            {
                v = v * 10 + (s[i] - '0');
                i++;
            }
            return negative ? -v : v;
        }

        public short ToShort()
        {
            return (short)ToInt();
        }

        /// <summary>
        /// True when both hold the same bytes (case counts).
        /// </summary>
        public unsafe bool Compare(gtString s)
        {
            if (s == null || s.m_iLength != m_iLength)
            {
                return false;
            }
            for (int i = 0; i < m_iLength; i++)
            {
                if (m_pData[i] != s.m_pData[i])
                {
                    return false;
                }
            }
            return true;
        }

        public unsafe string NETGetString()
        {
            return new string(m_pData, 0, m_iLength, Encoding.Default);
        }

        public string TString()
        {
            return NETGetString();
        }

        public override gtString GetString()
        {
            return new gtString(this);
        }

        public new unsafe void __dtor()
        {
            System.GC.SuppressFinalize(this);
            if (m_pData != null)
            {
                Module.delete(m_pData);
                m_pData = null;
            }
            m_iLength = 0;
        }

        private unsafe void m_set(string s)
        {
            byte[] bytes = Encoding.Default.GetBytes(s ?? "");
            fixed (byte* p = bytes)
            {
                m_set((sbyte*)p, bytes.Length);
            }
        }

        private unsafe void m_set(sbyte* s, int length)
        {
            m_pData = (sbyte*)Module.@new((uint)(length + 1));
            if (length > 0)
            {
                Module.gt_memcpy(m_pData, s, length);
            }
            m_pData[length] = 0;
            m_iLength = length;
        }
    }
}
