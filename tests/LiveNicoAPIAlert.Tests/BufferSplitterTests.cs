/*
 * Checks that a StreamBuffer wired to a BufferSplitter raises LineRead once per zero-terminated
 * message, without its zero, when a message is split across Add calls or one Add holds several.
 */
using System.Collections.Generic;
using System.Text;
using Client.Stream;
using Xunit;

namespace LiveNicoAPIAlert.Tests
{
    public class BufferSplitterTests
    {
        [Fact]
        public void EachZeroTerminatedMessageArrivesOnceAndWholeAcrossReads()
        {
            var buffer = new StreamBuffer();
            var splitter = new BufferSplitter();
            buffer.Added += splitter.OnAdded;
            var lines = new List<string>();
            splitter.LineRead += (s, e) => lines.Add(e.oneLine);

            void Add(string text)
            {
                // Like a socket read: the array is larger than what was read, and only readBytes count.
                var bytes = Encoding.UTF8.GetBytes(text + "..");
                buffer.Add(bytes, bytes.Length - 2);
            }

            Add("<chat>1,co");
            Assert.Empty(lines);
            Add("1,2</chat>\0<chat>3,");
            Add("ch4,5</chat>\0<chat>6,co7,8</chat>\0");

            Assert.Equal(new[] { "<chat>1,co1,2</chat>", "<chat>3,ch4,5</chat>", "<chat>6,co7,8</chat>" }, lines);
            // All three messages and their zeros were taken and deleted, so nothing is left over.
            Assert.Empty(buffer.Get(-1));
        }
    }
}
