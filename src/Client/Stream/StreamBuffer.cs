using System;

namespace Client.Stream
{
    /// <summary>
    /// A growing byte buffer: Add appends and raises Added with the buffer as sender, so that a
    /// BufferSplitter can take what is whole and Delete it.
    /// </summary>
    internal class StreamBuffer
    {
        private byte[] data = new byte[0];

        public event EventHandler Added = (s, e) => { };

        public void Add(byte[] readData, int readBytes)
        {
            var tmp = new byte[data.Length + readBytes];
            Array.Copy(data, tmp, data.Length);
            Array.Copy(readData, 0, tmp, data.Length, readBytes);
            data = tmp;
            Added(this, EventArgs.Empty);
        }

        /// <summary>
        /// The first n bytes; -1 gives all that the buffer holds.
        /// </summary>
        public byte[] Get(int n)
        {
            if(n == -1)
            {
                n = data.Length;
            }
            var retVal = new byte[n];
            Array.Copy(data, retVal, n);
            return retVal;
        }

        /// <summary>
        /// Drops the first n bytes.
        /// </summary>
        public void Delete(int n)
        {
            var tmp = new byte[data.Length - n];
            Array.Copy(data, n, tmp, 0, tmp.Length);
            data = tmp;
        }
    }
}
