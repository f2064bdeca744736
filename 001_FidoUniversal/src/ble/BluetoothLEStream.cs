/*
 * Turns a pair of BLE GATT characteristics into a blocking Stream. Notifications from the read
 * characteristic are appended to a 2048-byte CircularStream. Read blocks on a semaphore until that
 * buffer holds data or ReadTimeout runs out. Write cuts outgoing bytes into MAX_MTU-sized chunks
 * and writes each one synchronously, bounded by WriteTimeout. The notification handler and Read
 * share the buffer and both lock on it. The constructor subscribes to notifications and Dispose
 * unsubscribes.
 */
using System;
using System.IO;
using System.Threading;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;

namespace FidoUniversal.ble
{
    public class BluetoothLEStream : Stream
    {
        /// <summary>
        /// Chunk size used by WriteInternal: a 45-byte write goes out as chunks of 20, 20 and 5
        /// bytes.
        /// </summary>
        public const int MAX_MTU = 20;



        Stream readStreamBuffer;
        /// <summary>
        /// Starts at zero and signals that the buffer holds data. It is released when a
        /// notification lands in an empty buffer, and again by Read when bytes are left over.
        /// </summary>
        System.Threading.SemaphoreSlim semaphore;
        private int readTimeout;
        private int writeTimeout;
        private ICharacteristic readCharacteristic;
        private ICharacteristic writeCharacteristic;

        /// <summary>
        /// Either characteristic may be null, which CanRead and CanWrite report. InitStream is
        /// started without being awaited, so notifications may not yet be enabled when the
        /// constructor returns.
        /// </summary>
        public BluetoothLEStream(ICharacteristic readCharacteristic, ICharacteristic writeCharacteristic)
        {
            this.readCharacteristic = readCharacteristic;
            this.writeCharacteristic = writeCharacteristic;

            this.readStreamBuffer = new CircularStream(2048);
            this.semaphore = new SemaphoreSlim(0);

            this.WriteTimeout = 1000;
            this.ReadTimeout = 1000;

            InitStream();
        }

        public override bool CanRead => this.readCharacteristic != null;

        public override bool CanSeek => false;

        public override bool CanWrite => this.writeCharacteristic != null;

        public override long Length => throw new NotSupportedException();

        public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

        public override int ReadTimeout
        {
            get { return this.readTimeout; }
            set { this.readTimeout = value; }
        }

        public override int WriteTimeout
        {
            get { return this.writeTimeout; }
            set { this.writeTimeout = value; }
        }

        public override void Flush()
        {
        }

        /// <summary>
        /// Returns 0 when no data arrives within ReadTimeout milliseconds, so a 0 here means a
        /// timeout rather than end of stream. Otherwise it returns up to count bytes taken from the
        /// buffer.
        /// </summary>
        public override int Read(byte[] buffer, int offset, int count)
        {
            if (!this.semaphore.Wait(this.ReadTimeout))
            {
                return 0;
            }
            var readCount = 0;
            var remains = false;
            lock (this.readStreamBuffer)
            {
                readCount = this.readStreamBuffer.Read(buffer, offset, count);
                remains = this.readStreamBuffer.Length > 0;
            }
            // Re-signals so the next Read does not block: with 50 bytes buffered and count 32, 18
            // bytes remain and the semaphore is released again.
            if (remains)
            {
                semaphore.Release();
            }
            return readCount;
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new NotSupportedException();
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            this.WriteInternal(buffer, offset, count);
        }

        /// <summary>
        /// DisposeStream is not awaited; the buffer is disposed and set to null right away.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            DisposeStream();
            this.readStreamBuffer.Dispose();
            this.readStreamBuffer = null;
        }

        void CharacteristicOnValueUpdated(object sender, CharacteristicUpdatedEventArgs args)
        {
            var data = args.Characteristic.Value;
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                sb.Append(Convert.ToString(data[i], 16));
            }
            var add = false;
            lock (this.readStreamBuffer)
            {
                // Emptiness is checked in the same lock as the write, so the semaphore is released
                // only when this notification turns an empty buffer into a non-empty one.
                add = (this.readStreamBuffer.Length == 0);
                this.readStreamBuffer.Write(data, 0, data.Length);
            }
            if (add)
            {
                this.semaphore.Release();
            }
        }

        async void InitStream()
        {
            if (this.readCharacteristic != null)
            {
                this.readCharacteristic.ValueUpdated += CharacteristicOnValueUpdated;
                await this.readCharacteristic.StartUpdatesAsync();
            }
        }

        async void DisposeStream()
        {
            if (this.readCharacteristic != null)
            {
                this.readCharacteristic.ValueUpdated -= CharacteristicOnValueUpdated;
                await this.readCharacteristic.StopUpdatesAsync();
            }
        }

        /// <summary>
        /// Sends count bytes starting at offset in MAX_MTU chunks, in order; start counts from 0
        /// and offset is added only when copying. Any exception from a chunk write is wrapped in
        /// IOException, and a false or timed-out write also throws, so later chunks are not sent.
        /// </summary>
        void WriteInternal(byte[] buffer, int offset, int count)
        {
            var start = 0;
            var len = MAX_MTU;
            var b = new byte[len];

            while (start < count)
            {
                // Prevent Overflow.
                if (start + len > count)
                {
                    len = count - start;
                    // The last chunk gets an exactly sized array because the whole array is passed
                    // to WriteSync; for count 45 the third chunk is 5 bytes.
                    b = new byte[len];
                }
                Array.ConstrainedCopy(buffer, offset + start, b, 0, len);
                var written = false;
                try
                {
                    written = this.WriteSync(b);
                }
                catch (Exception e)
                {
                    throw new IOException("Characteristic write failed.", e);
                }
                if (!written)
                {
                    throw new IOException("Characteristic write failed or timed out.");
                }
                start += len;
            }
        }

        /// <summary>
        /// Waits up to WriteTimeout ms for WriteAsync and returns false if it has not finished by
        /// then, otherwise the task's own boolean result. A faulted task makes Wait throw, which
        /// WriteInternal wraps in IOException.
        /// </summary>
        bool WriteSync(byte[] data)
        {
            var t = this.writeCharacteristic.WriteAsync(data);
            t.Wait(this.WriteTimeout);
            var ret = false;
            if(t.IsCompleted)
            {
                ret = t.Result;
            }
            return ret;
        }
    }
}
