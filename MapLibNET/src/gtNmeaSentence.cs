/*
 * Holds one NMEA-style text sentence and lets its fields be read and changed by index. SetSentence
 * splits off the prefix character and the command at once and counts the fields, but the fields go
 * into the handle-keyed list only when GetField or SetField first needs them. Edits mark the
 * sentence dirty, and the next GetSentence rebuilds the text from prefix, command and fields with
 * a new XOR checksum. Strings are reference-counted gtString objects: getters hand out an added
 * reference, and methods release what they create or fetch, calling __dtor at zero, except during
 * runtime shutdown. Static helpers convert ddmm.mmmm coordinates, and IsValidFix reads the fix
 * status of RMC, GLL and GGA sentences.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    internal partial class gtNmeaSentence : gtObject
    {
        /// <summary>
        /// Sentence text without CR LF. After SetSentence it keeps the received checksum until an
        /// edit forces a rebuild.
        /// </summary>
        private gtString m_sentence;

        /// <summary>
        /// The same text with "\r\n" appended. GetSentence(true) returns it and GetByteLength
        /// measures it.
        /// </summary>
        private gtString m_sentence_crlf;

        /// <summary>
        /// Fields keyed by their handle, which is the field index counted from 1. The command is
        /// never stored here.
        /// </summary>
        private gtLinkedList m_listFields;

        /// <summary>
        /// Highest field index. A rebuild writes fields 1 through this number, so an index with no
        /// stored field comes out as an empty field.
        /// </summary>
        private int m_iFieldsCount;

        /// <summary>
        /// SetField and SetCmdStr set this flag, and GetSentence rebuilds the text while it is
        /// true.
        /// </summary>
        private bool m_bSentenceDirty;

        private gtString m_strCmd;

        private gtString m_strFullCmd;

        /// <summary>
        /// False only between SetSentence and the first parse. True means the list already holds
        /// the parsed fields or there is nothing to parse.
        /// </summary>
        private bool m_bListPopulated;

        /// <summary>
        /// First character of the sentence, kept as a signed byte. m_init sets it to 36, the '$'
        /// character.
        /// </summary>
        private sbyte m_charPrefix;

        private gtString m_strCommandIncludingPrefix;

        /// <summary>
        /// Resets to an empty sentence. Each string is released and destroyed when its count
        /// reaches zero. During runtime shutdown the string fields are left untouched. The prefix
        /// is not reset.
        /// </summary>
        public override void Close()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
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
            // Marking the list as populated stops m_populate_fields from trying to parse a
            // sentence that no longer exists.
            m_bListPopulated = true;
            m_listFields.Close();
        }

        public gtString GetSentence()
        {
            return GetSentence(false);
        }

        /// <summary>
        /// Wraps the raw C string and hands it to the gtString overload, which stores copies built
        /// from its text. This method then drops its own temporary reference.
        /// </summary>
        public unsafe void SetSentence(sbyte* sentence)
        {
            gtString sentence_str = new gtString(sentence);
            SetSentence(sentence_str);
            if (sentence_str == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (sentence_str.ReleaseObject() == 0)
            {
                sentence_str.__dtor();
            }
        }

        /// <summary>
        /// Returns 0 both for a missing field and for a field that ToInt reads as 0, so callers
        /// cannot tell the two apart. The fetched reference is released before returning.
        /// </summary>
        public int GetFieldAsInt(int inx)
        {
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
        /// Builds the field text from v and decimals with the gtString constructor, stores it as
        /// field inx, then drops the temporary reference.
        /// </summary>
        public void SetField(int inx, double v, int decimals)
        {
            gtString field_str = new gtString(v, decimals);
            SetField(inx, field_str);
            if (field_str == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (field_str.ReleaseObject() == 0)
            {
                field_str.__dtor();
            }
        }

        public void SetField(int inx, int v)
        {
            gtString field_str = new gtString(v);
            SetField(inx, field_str);
            if (field_str == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (field_str.ReleaseObject() == 0)
            {
                field_str.__dtor();
            }
        }

        /// <summary>
        /// A null pointer passes null on, which stores nothing but can still raise the field count.
        /// </summary>
        public unsafe void SetField(int inx, sbyte* field)
        {
            gtString field_str = ((field == null) ? null : new gtString(field));
            SetField(inx, field_str);
            if (field_str == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (field_str.ReleaseObject() == 0)
            {
                field_str.__dtor();
            }
        }

        /// <summary>
        /// The given gtString itself gets handle inx and goes into the list, replacing any field
        /// already at that index. Old fields are parsed first, so reads and rebuilds still see
        /// them. Parsing afterwards would insert a second field under inx.
        /// </summary>
        public void SetField(int inx, gtString field)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            if (field != null)
            {
                m_populate_fields();
                field.SetHandle(inx);
                if (m_listFields.Exists(inx))
                {
                    m_listFields.Remove(inx);
                }
                m_listFields.Insert(field);
                m_bSentenceDirty = true;
            }
            // The count becomes the larger of count and inx even for a null field; count 5 and inx
            // 8 give 8, so a rebuild writes fields 6 and 7 empty. A null field does not set the
            // dirty flag.
            m_iFieldsCount = ((m_iFieldsCount > inx) ? m_iFieldsCount : inx);
        }

        public short GetCount()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return (short)m_iFieldsCount;
        }

        /// <summary>
        /// Returns the Len of the sentence including its closing CR LF, taken after any pending
        /// rebuild.
        /// </summary>
        public int GetByteLength()
        {
            gtString sentence = GetSentence(true);
            short byte_length = sentence.Len();
            if (sentence != null && !Environment.HasShutdownStarted)
            {
                if (sentence.ReleaseObject() == 0)
                {
                    sentence.__dtor();
                }
            }
            return byte_length;
        }

        /// <summary>
        /// A null pointer clears the command.
        /// </summary>
        public unsafe void SetCmdStr(sbyte* cmd)
        {
            gtString cmd_str = ((cmd == null) ? null : new gtString(cmd));
            SetCmdStr(cmd_str);
            if (cmd_str == null || Environment.HasShutdownStarted)
            {
                return;
            }
            if (cmd_str.ReleaseObject() == 0)
            {
                cmd_str.__dtor();
            }
        }

        /// <summary>
        /// Returns the command with its talker, such as "GPRMC", with an added reference the caller
        /// must release. It is null before any command is set.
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

        /// <summary>
        /// Returns the three-letter sentence type such as "RMC", with an added reference.
        /// </summary>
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
        /// Checks one status field, chosen by sentence type. For RMC, field 2 must start with 'A'
        /// (65); for GLL, field 6 must start with 'A'. A GGA fix is valid unless field 6 starts
        /// with '0' (48). So a missing GGA field counts as valid, while a missing RMC or GLL field
        /// does not. Other types return false without fetching a field.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsValidFix()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            bool result = false;
            gtString status_field = null;
            switch (GetCmd())
            {
                case 1:
                    status_field = GetField(2);
                    if (status_field != null && status_field.GetChar(0) == 65)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case 2:
                    status_field = GetField(6);
                    if (status_field != null && status_field.GetChar(0) == 65)
                    {
                        result = true;
                    }
                    else
                    {
                        result = false;
                    }
                    break;
                case 3:
                    status_field = GetField(6);
                    if (status_field != null && status_field.GetChar(0) == 48)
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
            // The fetched field is released here, after the switch.
            if (status_field == null || Environment.HasShutdownStarted)
            {
                return result;
            }
            if (status_field.ReleaseObject() == 0)
            {
                status_field.__dtor();
            }
            return result;
        }

        /// <summary>
        /// The prefix is '$' until a sentence with another first character is set.
        /// </summary>
        public sbyte GetPrefix()
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            return m_charPrefix;
        }

        /// <summary>
        /// Returns prefix plus command, such as "$GPRMC", with an added reference.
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

        /// <summary>
        /// gtObject callers get the sentence without CR LF, rebuilt if dirty, with an added
        /// reference.
        /// </summary>
        public override gtString GetString()
        {
            return GetSentence();
        }

        /// <summary>
        /// Converts ddmm.mmmm to decimal degrees. For example, 4807.038 splits into 48 degrees, 7
        /// minutes and 0.038 minute, giving 48 + 7.038/60 = 48.1173. Null gives 0. A negative value
        /// keeps its sign on every part, because the int cast truncates toward zero.
        /// </summary>
        public static double ParseDDMM(gtString nmea_str)
        {
            int whole_degrees = 0;
            int whole_minutes = 0;
            double minute_fraction = 0.0;
            if (nmea_str != null)
            {
                double ddmm_value = nmea_str.ToDouble();
                int ddmm_whole = (int)ddmm_value;
                whole_minutes = ddmm_whole % 100;
                whole_degrees = (ddmm_whole - whole_minutes) / 100;
                minute_fraction = ddmm_value - ddmm_whole;
            }
            // 0.01666... is 1/60, turning minutes into degrees.
            return (whole_minutes + minute_fraction) * 0.016666666666666666 + whole_degrees;
        }

        /// <summary>
        /// Does the same split but returns the parts, turning the minute fraction into seconds:
        /// 4807.038 gives 48, 7 and 0.038*60 = 2.28. Null input gives 0, 0 and 0.
        /// </summary>
        public static void ParseDDMM(gtString nmea_str, ref short degrees, ref short minutes, ref double seconds)
        {
            int whole_degrees = 0;
            int whole_minutes = 0;
            double fraction_seconds = 0.0;
            if (nmea_str != null)
            {
                double ddmm_value = nmea_str.ToDouble();
                int ddmm_whole = (int)ddmm_value;
                whole_minutes = ddmm_whole % 100;
                whole_degrees = (ddmm_whole - whole_minutes) / 100;
                fraction_seconds = (ddmm_value - ddmm_whole) * 60.0;
            }
            degrees = (short)whole_degrees;
            minutes = (short)whole_minutes;
            seconds = fraction_seconds;
        }

        /// <summary>
        /// Takes a whole sentence such as "$GPRMC,123519,A,4807.038,N,...*6A": the prefix is its
        /// first character, the command runs up to the first comma, and the fields are split off
        /// only when first asked for.
        /// </summary>
        public unsafe void SetSentence(gtString sentence)
        {
            // Close runs first, dropping the old fields, command strings and count. A null
            // sentence leaves the object empty.
            Close();
            if (sentence == null)
            {
                return;
            }
            // Trailing CR and LF are cut, so m_sentence never holds them and m_sentence_crlf holds
            // exactly one pair.
            string text = sentence.NETGetString().TrimEnd('\r', '\n');
            m_sentence = new gtString(text);
            m_sentence_crlf = new gtString(text + "\r\n");
            // With no comma the whole text is the command, and a checksum right after it is cut:
            // "$GPTXT*12" gives "$GPTXT".
            int comma = text.IndexOf(',');
            string command = (comma < 0) ? text : text.Substring(0, comma);
            int star = command.IndexOf('*');
            if (star >= 0)
            {
                command = command.Substring(0, star);
            }
            // The prefix is set before m_set_cmd, which prepends it: "$GPRMC" gives prefix '$' and
            // command "GPRMC". Empty text sets no command and keeps the previous prefix.
            if (command.Length > 0)
            {
                m_charPrefix = (sbyte)command[0];
                m_set_cmd(command.Substring(1));
            }
            m_iFieldsCount = 0;
            // Each comma before the last '*' adds one field: "$GPRMC,a,,b*6A" has 3 fields, the
            // second empty.
            string body = m_sentence_body(text);
            for (int i = 0; i < body.Length; i++)
            {
                if (body[i] == ',')
                {
                    m_iFieldsCount++;
                }
            }
            // Fields are split only on first use. With dirty false, GetSentence returns the
            // received text and checksum unchanged.
            m_bListPopulated = false;
            m_bSentenceDirty = false;
        }

        /// <summary>
        /// The sentence without and (crlf true) with its closing CR LF; a sentence whose fields were
        /// changed is rebuilt first, with a fresh checksum. The caller gets an extra reference.
        /// </summary>
        public gtString GetSentence(bool crlf)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // A rebuild replaces both stored strings with new objects, so references handed out
            // earlier keep the old text.
            if (m_bSentenceDirty)
            {
                m_build_sentence();
            }
            gtString r = crlf ? m_sentence_crlf : m_sentence;
            if (r != null)
            {
                r.AddReference();
            }
            return r;
        }

        /// <summary>
        /// Sets the command with its talker, e.g. "GPGGA"; the prefix stays as it is.
        /// </summary>
        public void SetCmdStr(gtString cmd)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Fields are parsed before the command changes because the rebuild reads only the list
            // and would otherwise lose them.
            m_populate_fields();
            if (m_strFullCmd != null && !Environment.HasShutdownStarted && m_strFullCmd.ReleaseObject() == 0) m_strFullCmd.__dtor();
            if (m_strCmd != null && !Environment.HasShutdownStarted && m_strCmd.ReleaseObject() == 0) m_strCmd.__dtor();
            if (m_strCommandIncludingPrefix != null && !Environment.HasShutdownStarted && m_strCommandIncludingPrefix.ReleaseObject() == 0) m_strCommandIncludingPrefix.__dtor();
            m_strFullCmd = null;
            m_strCmd = null;
            m_strCommandIncludingPrefix = null;
            // A null cmd leaves all three command strings null, and the rebuilt sentence then has
            // the prefix followed directly by the first comma.
            if (cmd != null)
            {
                m_set_cmd(cmd.NETGetString());
            }
            m_bSentenceDirty = true;
        }

        /// <summary>
        /// The command with its talker, without and with the prefix, and the sentence type: the
        /// last three letters, after the talker id (GPRMC gives RMC).
        /// </summary>
        private void m_set_cmd(string command)
        {
            m_strFullCmd = new gtString(command);
            // Commands of three characters or fewer are kept whole: "GPRMC" gives "RMC", and "RMC"
            // stays "RMC".
            m_strCmd = new gtString(command.Length > 3 ? command.Substring(command.Length - 3) : command);
            // This uses the current prefix, so the caller must set m_charPrefix first.
            m_strCommandIncludingPrefix = new gtString(((char)m_charPrefix).ToString() + command);
        }

        /// <summary>
        /// The sentence type: 1 RMC, 2 GLL, 3 GGA, 0 any other.
        /// </summary>
        public int GetCmd()
        {
            // No command maps to 0. The match is case-sensitive, so "rmc" also gives 0.
            string cmd = (m_strCmd != null) ? m_strCmd.NETGetString() : "";
            switch (cmd)
            {
                case "RMC": return 1;
                case "GLL": return 2;
                case "GGA": return 3;
                default: return 0;
            }
        }

        /// <summary>
        /// Field inx, counted from 1 after the command; null when it is not there. The caller gets
        /// an extra reference.
        /// </summary>
        public gtString GetField(int inx)
        {
            if (m_err_num != 0)
            {
                m_clear_err0();
            }
            // Index 0 and indexes past the last field have no entry and give null. An empty field,
            // such as the middle of ",,", gives an empty string, not null.
            m_populate_fields();
            return (gtString)m_listFields.GetByHandle(inx);
        }

        /// <summary>
        /// Splits the sentence into the field list once, each field keyed by its index.
        /// </summary>
        private void m_populate_fields()
        {
            if (m_bListPopulated)
            {
                return;
            }
            // The flag is set before the null check, so an empty object is never parsed again.
            m_bListPopulated = true;
            if (m_sentence == null)
            {
                return;
            }
            // Entry 0 of the split is prefix plus command and is skipped, so handles start at 1
            // and match the comma count.
            string[] fields = m_sentence_body(m_sentence.NETGetString()).Split(',');
            for (int i = 1; i < fields.Length; i++)
            {
                gtString field = new gtString(fields[i]);
                field.SetHandle(i);
                m_listFields.Insert(field);
            }
        }

        private static string m_sentence_body(string text)
        {
            // Only the final '*' starts the checksum: "$GPGGA,1*4F" gives "$GPGGA,1".
            int star = text.LastIndexOf('*');
            return (star >= 0) ? text.Substring(0, star) : text;
        }

        /// <summary>
        /// Writes prefix, command and fields back into one sentence with its checksum: the XOR of
        /// every character between the prefix and '*', as two hex digits.
        /// </summary>
        private void m_build_sentence()
        {
            System.Text.StringBuilder text = new System.Text.StringBuilder();
            text.Append(m_strFullCmd != null ? m_strFullCmd.NETGetString() : "");
            // Indexes with no stored field still get their comma, giving an empty field.
            for (int i = 1; i <= m_iFieldsCount; i++)
            {
                text.Append(',');
                gtString field = (gtString)m_listFields.GetByHandle(i);
                if (field != null)
                {
                    text.Append(field.NETGetString());
                    // Each fetched field is released once its text is copied, the same way
                    // GetField callers release theirs.
                    if (!Environment.HasShutdownStarted && field.ReleaseObject() == 0) field.__dtor();
                }
            }
            // The checksum covers command and fields but not the prefix, and each character is cut
            // to its low byte. For example, "AB" gives 0x41 ^ 0x42 = 0x03, written as "*03". The
            // result always fits in two hex digits.
            int sum = 0;
            for (int i = 0; i < text.Length; i++)
            {
                sum ^= (byte)text[i];
            }
            string sentence = ((char)m_charPrefix).ToString() + text.ToString() + "*" + sum.ToString("X2");
            // The old strings are released only after the new text is built.
            if (m_sentence != null && !Environment.HasShutdownStarted && m_sentence.ReleaseObject() == 0) m_sentence.__dtor();
            if (m_sentence_crlf != null && !Environment.HasShutdownStarted && m_sentence_crlf.ReleaseObject() == 0) m_sentence_crlf.__dtor();
            m_sentence = new gtString(sentence);
            m_sentence_crlf = new gtString(sentence + "\r\n");
            m_bSentenceDirty = false;
        }

        /// <summary>
        /// Sets the starting state: no sentence, an empty field list and '$' as prefix. Populated
        /// is true because there is nothing to parse. Only this method creates the field list that
        /// Close and SetField use.
        /// </summary>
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
            m_charPrefix = 36;
            m_strCommandIncludingPrefix = null;
        }

        /// <summary>
        /// Keeps the garbage collector from running the finalizer.
        /// </summary>
        public void __dtor()
        {
            // This frees none of the held strings; Close does that.
            GC.SuppressFinalize(this);
        }
    }
}
