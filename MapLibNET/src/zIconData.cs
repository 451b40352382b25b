/*
 * Public wrapper over an internal icon: each property forwards to the gtIcon held in m_gtIcon and
 * then checks its error state, so a failed call surfaces as an exception; SetGtIcon must supply
 * the icon before any property is used.
 */
namespace MapLibNET
{
    public partial class zIconData
    {
        private gtIcon m_gtIcon;

        /// <summary>
        /// Throws the icon's error from the last call as "[number] text".
        /// </summary>
        internal void m_check_error()
        {
            m_gtIcon.m_check_err();
        }

        public string Name
        {
            get
            {
                gtString name = m_gtIcon.GetName();
                m_check_error();
                // The name is converted to a .NET string through TString after the error check.
                return name.TString();
            }
        }

        public zPoint Size
        {
            get
            {
                gtPoint gtpt = m_gtIcon.GetSize();
                m_check_error();

                return new zPoint(gtpt);
            }
        }

        public string Description
        {
            set
            {
                // The text is wrapped in a new gtString; SetDescription takes its own reference to
                // it.
                gtString desc = new gtString(value);
                m_gtIcon.SetDescription(desc);
                m_check_error();
            }

            get
            {
                gtString desc = m_gtIcon.GetDescription();
                m_check_error();

                return desc.TString();
            }
        }

        public int OffsetX
        {
            set
            {
                m_gtIcon.SetOffsetX(value);
                m_check_error();
            }

            get
            {
                int val = m_gtIcon.GetOffsetX();
                m_check_error();

                return val;
            }
        }

        public int OffsetY
        {
            set
            {
                m_gtIcon.SetOffsetY(value);
                m_check_error();
            }

            get
            {
                int val = m_gtIcon.GetOffsetY();
                m_check_error();

                return val;
            }
        }

        internal void SetGtIcon(gtIcon icon)
        {
            m_gtIcon = icon;
        }

        internal gtIcon GetGtIcon()
        {
            return m_gtIcon;
        }
    }
}
