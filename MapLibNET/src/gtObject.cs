/*
 * Gives each derived object a reference count and a numeric handle, plus one static critical
 * section shared by all instances for class-wide locking. The private initializer sets the count
 * to 1 and draws a new handle; AddReference and ReleaseObject change the count atomically, and the
 * release that reaches 0 calls the virtual Close. InitLock must run before StaticLock,
 * StaticUnlock or ExitLock, which use m_cs.
 */
namespace MapLibNET
{
    /// <summary>
    /// Reference-counted base; the count starts at 1 in the constructors, and Close runs when it drops to 0.
    /// </summary>
    internal partial class gtObject : gtError
    {
        private int m_refcnt;
        private int m_handle;

        static gtObject()
        {
            m_cs = null;
        }

        public virtual void Close()
        {
        }

        public void AddReference()
        {
            gtInterlocked.Increment(ref m_refcnt);
        }

        public int ReleaseObject()
        {
            // Decrement returns the new count, so only the call that takes it from 1 to 0 runs
            // Close.
            int refcnt = gtInterlocked.Decrement(ref m_refcnt);
            if (refcnt == 0)
            {
                Close();
            }
            return refcnt;
        }

        public int GetRefCnt()
        {
            return m_refcnt;
        }

        public static void InitLock()
        {
            if (m_cs == null)
            {
                // CompareExchange stores the new section only while none is set, so threads that
                // race here all share one section and the extra instances are dropped.
                System.Threading.Interlocked.CompareExchange(ref m_cs, new gtCriticalSection(), null);
            }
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

        public int GetHandle()
        {
            return m_handle;
        }

        public void SetHandle(int v)
        {
            m_handle = v;
        }
        public bool IsSame(gtObject obj)
        {
            // Casting both sides to object makes this a plain reference comparison that no ==
            // overload can change.
            return (object)this == (object)obj;
        }

        public virtual void Callback(gtObject pObject1, gtObject pObject2)
        {
        }

        public virtual gtString GetString()
        {
            return null;
        }

        private void m_init()
        {
            InitLock();
            m_refcnt = 1;
            m_handle = gtHandle.CreateNewHandle();
        }

        public new void __dtor()
        {
            System.GC.SuppressFinalize(this);
        }

        public void Dispose()
        {
            __dtor();
        }
    }
}
