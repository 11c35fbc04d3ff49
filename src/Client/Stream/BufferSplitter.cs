/*
 * Turns a stream buffer's bytes into text lines. Each zero byte ends a line, and each finished
 * line is decoded as UTF-8 and raised through LineRead. Only the bytes up to the last zero are
 * deleted, so an unterminated tail waits for more data.
 */
using System;
using System.Text;

namespace Client.Stream
{
    internal class BufferSplitter
    {
        private NullSplitter nullSplitter = new NullSplitter();

        public void OnAdded(object sender, System.EventArgs e)
        {
            var buffer = (StreamBuffer)sender;

            var byteArray = buffer.Get(-1);

            nullSplitter.Set(byteArray);
            // The enumerator is lazy and advances forwardBytes as it yields, so getReadBytes is
            // correct only after this loop ends. For example, bytes a,b,0,c yield [a,b] and leave
            // forwardBytes at 3.
            foreach(byte[] item in nullSplitter)
            {
                var args = new ReadEventArgs();
                args.oneLine = UTF8Encoding.UTF8.GetString(item);
                if(args.oneLine != null)
                {
                    LineRead(this,args);
                }
            }
            buffer.Delete(nullSplitter.getReadBytes());
        }

        /// <summary>
        /// Starts with an empty handler, so raising the event with no subscribers never meets null.
        /// </summary>
        public event EventHandler<ReadEventArgs> LineRead = (s, e) => { };
    }

    internal class NullSplitter
    {
        private int forwardBytes;
        private byte[] byteArray;

        public void Set(byte[] byteArray)
        {
            this.forwardBytes = 0;
            this.byteArray = byteArray;
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            for(int i = 0; i<byteArray.Length; i++)
            {
                if(byteArray[i] == 0)
                {
                    var retVal = new byte[i-forwardBytes];
                    Array.Copy(byteArray, forwardBytes, retVal, 0, i-forwardBytes);
                    forwardBytes = i + 1;
                    yield return retVal;
                }
            }
        }

        public int getReadBytes()
        {
            return forwardBytes;
        }
    }

    internal class ReadEventArgs : EventArgs
    {
        public String oneLine;
    }
    
}
