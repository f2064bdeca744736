/*
 * Keeps a fixed byte array, a head index and a byte count; the write position is not stored but
 * derived as (head + count) modulo capacity. Read and Write each copy in at most two pieces,
 * splitting where the array ends. Dispose sets the array to null, so CanRead and CanWrite turn
 * false and checkArguments throws ObjectDisposedException on any later Read or Write.
 */
using System;
using System.IO;

namespace FidoUniversal.ble
{
    /// <summary>
    /// A fixed-size ring buffer used as a stream: Write appends at the tail, overwriting the oldest
    /// bytes once the capacity is full, and Read takes from the head. Length is the number of bytes
    /// waiting to be read.
    /// </summary>
    public class CircularStream : Stream
    {
        /// <summary>
        /// Null only after Dispose. Its length is the capacity and never changes.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Index of the oldest unread byte, always kept below the capacity by the modulo.
        /// </summary>
        private int head;
        /// <summary>
        /// Unread bytes, between 0 and the capacity.
        /// </summary>
        private int count;

        public CircularStream(int capacity)
        {
            if (capacity <= 0)
                throw new ArgumentOutOfRangeException(nameof(capacity));
            this.buffer = new byte[capacity];
            this.head = 0;
            this.count = 0;
        }

        public override bool CanRead => buffer != null;

        public override bool CanSeek => false;

        public override bool CanWrite => buffer != null;

        public override long Length => count;

        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override void Flush()
        {
        }

        public override int Read(byte[] destination, int offset, int length)
        {
            checkArguments(destination, offset, length);
            // On an empty buffer taken is 0, so nothing is copied and Read returns 0.
            int taken = Math.Min(length, count);
            // Bytes up to the array end. The second copy takes the rest from index 0. With
            // capacity 8, head 6 and count 4, reading 5 takes 4: 2 bytes from indexes 6 and 7,
            // then 2 from indexes 0 and 1. Head becomes (6+4)%8 = 2 and count becomes 0.
            int first = Math.Min(taken, buffer.Length - head);
            Array.Copy(buffer, head, destination, offset, first);
            Array.Copy(buffer, 0, destination, offset + first, taken - first);
            head = (head + taken) % buffer.Length;
            count -= taken;
            return taken;
        }

        public override void Write(byte[] source, int offset, int length)
        {
            checkArguments(source, offset, length);
            // Only the last bytes of a write longer than the buffer can be kept.
            if (length > buffer.Length)
            {
                // Skips the front of the source. Writing 20 bytes into capacity 8 keeps source
                // bytes 12 to 19.
                offset += length - buffer.Length;
                length = buffer.Length;
            }
            // With capacity 8, count 6 and a 5-byte write, overflow is 3. Head moves past the 3
            // oldest bytes and count drops to 3, so the write then fills the buffer exactly.
            int overflow = count + length - buffer.Length;
            if (overflow > 0)
            {
                head = (head + overflow) % buffer.Length;
                count -= overflow;
            }
            int tail = (head + count) % buffer.Length;
            int first = Math.Min(length, buffer.Length - tail);
            Array.Copy(source, offset, buffer, tail, first);
            Array.Copy(source, offset + first, buffer, 0, length - first);
            count += length;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            buffer = null;
            count = 0;
            base.Dispose(disposing);
        }

        private void checkArguments(byte[] data, int offset, int length)
        {
            if (buffer == null)
                throw new ObjectDisposedException(GetType().Name);
            if (data == null)
                throw new ArgumentNullException(nameof(data));
            if (offset < 0 || length < 0 || offset + length > data.Length)
                throw new ArgumentOutOfRangeException(nameof(offset));
        }
    }
}
