/*
 * Event data types carrying one or two untyped object payloads for handlers.
 */
using System;

namespace Client.Stream
{
    internal class OneEventArgs : EventArgs
    {
        public Object firstData;
    }

    internal class TwoEventArgs : EventArgs
    {
        public Object firstData;
        public Object secondData;
    }
}
