using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    partial class gtObject : gtError
    {

        /// <summary>
        /// One lock shared by every gtObject; EnterLock and StaticLock both take it, so they
        /// exclude each other across all instances.
        /// </summary>
        private static gtCriticalSection m_cs = null;
        private int m_refcnt;
        private int m_handle;

        public unsafe gtObject(int iErrCode, sbyte* strErrDesc)
            : base(iErrCode, strErrDesc)
        {
            bool bInit = false;

            try
            {
                if (m_cs == null) { m_cs = new gtCriticalSection(); }
                // A new object starts owned by its creator with a count of one; each AddReference
                // must be matched by one ReleaseObject.
                m_refcnt = 1;
                // Handles come from one process-wide counter, so every object made through these
                // constructors gets a distinct, increasing handle until the int wraps.
                int p_iHandle = gtInterlocked.Increment(ref Module1.gh);
                m_handle = p_iHandle;
                bInit = true;
            }
            finally
            {
                // Destroys the half-built object if anything before bInit threw, so a failed
                // construction leaves no live error state behind.
                if (!bInit)
                {
                    ol();
                }
            }

        }

        public gtObject()
        {
            bool bInit = false;
            try
            {
                if (m_cs == null) { m_cs = new gtCriticalSection(); }
                m_refcnt = 1;
                int p_iHandle = gtInterlocked.Increment(ref Module1.gh);
                m_handle = p_iHandle;
                bInit = true;
            }
            finally
            {
                if (!bInit)
                {
                    ol();
                }
            }

        }

        public virtual void Close() { }

        public void AddReference()
        {
            gtInterlocked.Increment( ref m_refcnt);
        }

        /// <summary>
        /// Close runs exactly once, when the count reaches zero; a further release drives the count
        /// negative and does not call Close again.
        /// </summary>
        public int ReleaseObject()
        {
            int iRtn = gtInterlocked.Decrement( ref m_refcnt);
            if (iRtn == 0)
            {
                this.Close();
            }
            return (iRtn);
        }

        public int GetRefCnt() { return m_refcnt; }


        public static void InitLock()
        {
            if (m_cs == null) { m_cs = new gtCriticalSection(); }
        }


        /// <summary>
        /// Throws a NullReferenceException if no gtObject was constructed and InitLock was never
        /// called, because the shared lock is still null.
        /// </summary>
        public void EnterLock()
        {
            m_cs.Lock();
        }

        public void ExitLock()
        {
            m_cs.Unlock();
        }


        public static void StaticLock()
        {
            m_cs.Lock();
        }


        public static void StaticUnlock()
        {
            m_cs.Unlock();
        }


        public int GetHandle() {return m_handle;}


        public void SetHandle(int v) {m_handle = v;}


        /// <summary>
        /// Compares references, not contents; two equal datums built separately are not the same.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsSame(gtObject obj) { return (this == obj); }



        public virtual void Callback(gtObject a, gtObject b) {}


        public virtual gtString GetString() { return null; }


        private void m_init()
        {
            if (m_cs == null) { m_cs = new gtCriticalSection(); }
            m_refcnt = 1;
            m_handle = gtInterlocked.Increment(ref Module1.gh);
                
        }

        /// <summary>
        /// Destroys the object
        /// </summary>
        public void om() { GC.SuppressFinalize(this); Finalize(); }
    }
}
