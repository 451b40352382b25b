using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtNmeaSentence : gtObject
    {
        /// <summary>
        /// Every text field below is reference counted: release through ReleaseObject and run
        /// __dtor only when the count reaches zero.
        /// </summary>
        private gtString m_sentence;

        private gtString m_sentence_crlf;

        private gtLinkedList m_listFields;

        private int m_iFieldsCount;

        private bool m_bSentenceDirty;

        private gtString m_strCmd;

        private gtString m_strFullCmd;

        private bool m_bListPopulated;

        private sbyte m_charPrefix;

        private gtString m_strCommandIncludingPrefix;

        /// <summary>
        /// Returns the object to the same field state that m_init sets up, so it can be filled
        /// again.
        /// </summary>
        public override void Close()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Releases are skipped while the runtime is shutting down, and such a field then keeps
            // its reference.
            if (m_sentence != null && !Environment.HasShutdownStarted)
            {
                if (m_sentence.ReleaseObject() == 0)
                {
                    m_sentence.__dtor();
                }
                m_sentence = null;
            }
            if (m_sentence_crlf != null && !Environment.HasShutdownStarted)
            {
                if (m_sentence_crlf.ReleaseObject() == 0)
                {
                    m_sentence_crlf.__dtor();
                }
                m_sentence_crlf = null;
            }
            if (m_strCmd != null && !Environment.HasShutdownStarted)
            {
                if (m_strCmd.ReleaseObject() == 0)
                {
                    m_strCmd.__dtor();
                }
                m_strCmd = null;
            }
            if (m_strFullCmd != null && !Environment.HasShutdownStarted)
            {
                if (m_strFullCmd.ReleaseObject() == 0)
                {
                    m_strFullCmd.__dtor();
                }
                m_strFullCmd = null;
            }
            if (m_strCommandIncludingPrefix != null && !Environment.HasShutdownStarted)
            {
                if (m_strCommandIncludingPrefix.ReleaseObject() == 0)
                {
                    m_strCommandIncludingPrefix.__dtor();
                }
                m_strCommandIncludingPrefix = null;
            }
            m_iFieldsCount = 0;
            m_bSentenceDirty = false;
            // True is also the starting value in m_init.
            m_bListPopulated = true;
            m_listFields.Close();
        }

        public gtString GetSentence()
        {
            return GetSentence(false);
        }

        public unsafe void SetSentence(sbyte* sentence)
        {
            // SetSentence(gtString) is called while this local still holds its own reference,
            // which is dropped afterwards.
            gtString gtString = new gtString(sentence);
            SetSentence(gtString);
            if (gtString == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (gtString.ReleaseObject() == 0)
            {
                gtString.__dtor();
            }
        }

        /// <summary>
        /// A missing field gives 0, so an empty field cannot be told apart from a real zero.
        /// </summary>
        public int GetFieldAsInt(int inx)
        {
            // GetField hands back a referenced string, which this method must release after
            // reading it.
            gtString field = GetField(inx);
            if (field == null)
            {
                return 0;
            }
            int result = field.ToInt();
            if (field == null || Environment.HasShutdownStarted)
            {
                return result;
            }
            if (field.ReleaseObject() == 0)
            {
                field.__dtor();
            }
            return result;
        }

        /// <summary>
        /// A missing field gives 0.0, the same as a field that really holds zero.
        /// </summary>
        public double GetFieldAsDouble(int inx)
        {
            gtString field = GetField(inx);
            if (field == null)
            {
                return 0.0;
            }
            double result = field.ToDouble();
            if (field == null || Environment.HasShutdownStarted)
            {
                return result;
            }
            if (field.ReleaseObject() == 0)
            {
                field.__dtor();
            }
            return result;
        }

        /// <summary>
        /// decimals sets how many digits follow the point in the text written to the field.
        /// </summary>
        public void SetField(int inx, double v, int decimals)
        {
            gtString gtString = new gtString(v, decimals);
            SetField(inx, gtString);
            if (gtString == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (gtString.ReleaseObject() == 0)
            {
                gtString.__dtor();
            }
        }

        public void SetField(int inx, int v)
        {
            gtString gtString = new gtString(v);
            SetField(inx, gtString);
            if (gtString == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (gtString.ReleaseObject() == 0)
            {
                gtString.__dtor();
            }
        }

        public unsafe void SetField(int inx, sbyte* field)
        {
            // A null pointer becomes a null field, which leaves the list unchanged but can still
            // raise the field count.
            gtString gtString = ((field == null) ? null : new gtString(field));
            SetField(inx, gtString);
            if (gtString == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (gtString.ReleaseObject() == 0)
            {
                gtString.__dtor();
            }
        }

        /// <summary>
        /// A null field changes no stored text but still raises the count to inx.
        /// </summary>
        public void SetField(int inx, gtString field)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (field != null)
            {
                // The field list must be filled before an edit, or the replace and insert below
                // would work on a partial list.
                m_populate_fields();
                // The field's handle is its index, which is how Exists and Remove find it in the
                // list.
                field.SetHandle(inx);
                if (m_listFields.Exists(inx))
                {
                    m_listFields.Remove(inx);
                }
                m_listFields.Insert(field);
                // The sentence text no longer matches the fields and must be rebuilt before it is
                // read.
                m_bSentenceDirty = true;
            }
            // The count only grows. Setting field 9 on a sentence with 5 fields makes the count 9.
            m_iFieldsCount = ((m_iFieldsCount > inx) ? m_iFieldsCount : inx);
        }

        public short GetCount()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // The value is cut to short, so a count above 32767 would not come out intact.
            return (short)m_iFieldsCount;
        }

        public int GetByteLength()
        {
            // Asks for the sentence with the true flag, and the result is released once its length
            // is known.
            gtString sentence = GetSentence(true);
            short num = sentence.Len();
            if (sentence != null && !Environment.HasShutdownStarted)
            {
                if (sentence.ReleaseObject() == 0)
                {
                    sentence.__dtor();
                }
            }
            return num;
        }

        public unsafe void SetCmdStr(sbyte* cmd)
        {
            // A null pointer is passed on to SetCmdStr as a null string.
            gtString gtString = ((cmd == null) ? null : new gtString(cmd));
            SetCmdStr(gtString);
            if (gtString == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (gtString.ReleaseObject() == 0)
            {
                gtString.__dtor();
            }
        }

        /// <summary>
        /// The caller gets an extra reference and must release it. The result is null when no
        /// command is set.
        /// </summary>
        public gtString GetFullCmdStr()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (m_strFullCmd != null)
            {
                m_strFullCmd.AddReference();
            }
            return m_strFullCmd;
        }

        public gtString GetCmdStr()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (m_strCmd != null)
            {
                m_strCmd.AddReference();
            }
            return m_strCmd;
        }

        /// <summary>
        /// Cases 1 and 2 report a fix only when the status character is 'A'. Case 3 reports a fix
        /// unless that character is '0', so a missing field counts as valid there.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidFix()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            bool result = false;
            gtString gtString = null;
            // Any other command value returns false before any field is fetched, so nothing needs
            // to be released.
            switch (GetCmd())
            {
                case 1:
                    gtString = GetField(2);
                    if (gtString != null && gtString.GetChar(0) == 65)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case 2:
                    gtString = GetField(6);
                    if (gtString != null && gtString.GetChar(0) == 65)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case 3:
                    gtString = GetField(6);
                    if (gtString != null && gtString.GetChar(0) == 48)
                    {
                        result = false;
                    }
                    else
                    {
                        result = true;
                    }
                    break;
                default:
                    return result;
            }
            // The status field fetched above is released before the method returns.
            if (gtString == null || Environment.HasShutdownStarted)
            {
                return result;
            }
            if (gtString.ReleaseObject() == 0)
            {
                gtString.__dtor();
            }
            return result;
        }

        public sbyte GetPrefix()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_charPrefix;
        }

        /// <summary>
        /// The caller gets an extra reference and must release it.
        /// </summary>
        public gtString GetCommandIncludingPrefix()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (m_strCommandIncludingPrefix != null)
            {
                m_strCommandIncludingPrefix.AddReference();
            }
            return m_strCommandIncludingPrefix;
        }

        public override gtString GetString()
        {
            return GetSentence();
        }

        /// <summary>
        /// Turns ddmm.mmmm into decimal degrees. For 4807.038 the whole part 4807 splits into 48
        /// degrees and 7 minutes, and 0.038 is the fraction, so the result is 48 + 7.038/60 =
        /// 48.1173. A null string gives 0.
        /// </summary>
        public static double ParseDDMM(gtString nmea_str)
        {
            int num = 0;
            int num2 = 0;
            double num3 = 0.0;
            if (nmea_str != null)
            {
                double num4 = nmea_str.ToDouble();
                int num5 = (int)num4;
                num2 = num5 % 100;
                num = (num5 - num2) / 100;
                num3 = num4 - (double)num5;
            }
            // 0.016666… is 1/60, which turns minutes into degrees.
            return ((double)num2 + num3) * 0.016666666666666666 + (double)num;
        }

        /// <summary>
        /// Uses the same split as the overload above, but the fractional minutes become seconds.
        /// For 4807.038 the output is degrees 48, minutes 7 and seconds 0.038 × 60 = 2.28.
        /// </summary>
        public static void ParseDDMM(gtString nmea_str, ref short degrees, ref short minutes, ref double seconds)
        {
            int num = 0;
            int num2 = 0;
            double num3 = 0.0;
            if (nmea_str != null)
            {
                double num4 = nmea_str.ToDouble();
                int num5 = (int)num4;
                num2 = num5 % 100;
                num = (num5 - num2) / 100;
                num3 = (num4 - (double)num5) * 60.0;
            }
            degrees = (short)num;
            minutes = (short)num2;
            seconds = num3;
        }

        private void m_init()
        {
            m_sentence = null;
            m_sentence_crlf = null;
            m_listFields = new gtLinkedList();
            m_strCmd = null;
            m_strFullCmd = null;
            m_iFieldsCount = 0;
            m_bSentenceDirty = false;
            m_bListPopulated = true;
            // The prefix starts as '$' until something else sets it.
            m_charPrefix = 36;
            m_strCommandIncludingPrefix = null;
        }

        /// <summary>
        /// Runs the finalizer logic now and keeps the GC from running it a second time.
        /// </summary>
        public void __dtor()
        {
            GC.SuppressFinalize(this);
            Finalize();
        }
    }
}
