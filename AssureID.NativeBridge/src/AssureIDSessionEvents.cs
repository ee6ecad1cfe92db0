/*
 * Holds a raw pointer to a native session-events sink for managed code.
 */
using System;
using System.Runtime.CompilerServices;

internal class AssureIDSessionEvents
{
    private unsafe IAssureIDSessionEvents* m_pSink;

    public unsafe AssureIDSessionEvents(IAssureIDSessionEvents* pSink)
    {
        this.m_pSink = pSink;
        // A null pointer throws, so no instance is returned holding null.
        if (pSink == null)
        {
            throw new ArgumentNullException("pSink");
        }
    }
}
