/*
 * Takes the monitor of the section object itself, blocking until it is free.
 */
using System;
using System.Threading;

namespace MapLibNET
{
    partial class gtCriticalSection
    {

        public void Lock()
        {
            Monitor.Enter(this);
        }

    }
}
