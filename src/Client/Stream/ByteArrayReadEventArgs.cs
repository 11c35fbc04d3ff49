/*
 * Event data carrying a byte array and a separate byte count.
 */
using System;

namespace Client.Stream
{
    public class ByteArrayReadEventArgs : EventArgs
    {
        public byte[] readData;
        public int readBytes;
    }
}
