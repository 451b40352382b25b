/*
 * Sets up the reference-counted base object. Each constructor calls InitLock and starts the count
 * at one for the creator. It also takes the next value of a shared handle counter.
 */
using System;
using System.Runtime.InteropServices;

namespace MapLibNET
{
    partial class gtObject : gtError
    {

        /// <summary>
        /// Static, so EnterLock on any object takes this one shared section.
        /// </summary>
        private static gtCriticalSection m_cs = null;

        public unsafe gtObject(int iErrCode, sbyte* strErrDesc)
            : base(iErrCode, strErrDesc)
        {
            bool ctor_completed = false;

            try
            {
                InitLock();
                // The creator holds this first reference and releases it like any later one.
                m_refcnt = 1;
                // The counter is incremented atomically, so concurrent constructions get distinct
                // handles.
                m_handle = gtInterlocked.Increment(ref Module.handle_counter);
                ctor_completed = true;
            }
            finally
            {
                // Calls __dtor on the half-built object if anything before ctor_completed threw.
                if (!ctor_completed)
                {
                    __dtor();
                }
            }

        }

        public gtObject()
        {
            bool ctor_completed = false;
            try
            {
                InitLock();
                m_refcnt = 1;
                m_handle = gtInterlocked.Increment(ref Module.handle_counter);
                ctor_completed = true;
            }
            finally
            {
                if (!ctor_completed)
                {
                    __dtor();
                }
            }

        }

        public void EnterLock()
        {
            m_cs.Lock();
        }

    }
}
