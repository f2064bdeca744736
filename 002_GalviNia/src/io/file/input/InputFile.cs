/*
 * Base for files that are sent in fixed-size packets. process must run first: it reads the file
 * length and derives the packet count, and later packet reads use that count to locate data by
 * index. Subclasses override process, the byte-range read and close to load or stream the data and
 * to set the hash.
 */
using TorneLor.io;
using TorneLor.util;

namespace GalviNia.io.file.input
{
    public abstract class InputFile
    {
        protected internal AFile file;
        protected internal string hash;
        protected internal int packetSize;
        protected internal long size;
        protected internal int totalPackets;

        public InputFile(AFile file, int packetSize)
        {
            this.file = file;
            this.packetSize = packetSize;
        }

        public virtual bool ValidFile
        {
            get { return file != null; }
        }

        public virtual string Name
        {
            get { return file.Name; }
        }

        public virtual int TotalPackets
        {
            get { return totalPackets; }
        }

        public virtual long Size
        {
            get { return size; }
        }

        public virtual string Hash
        {
            get { return hash; }
        }

        public virtual int read(byte[] buffer, int offset, int count)
        {
            int n = 0;
            // The default read reopens the file on every call, seeks to offset, and copies at most
            // count bytes into buffer from index 0.
            using (var stream = file.OpenFile(false))
            {
                if (stream != null)
                {
                    stream.Seek(offset, System.IO.SeekOrigin.Begin);
                    n = stream.Read(buffer, 0, count);
                }
            }
            return n;
        }

        public virtual void process()
        {
            size = File.Length(file);
            // The packet count rounds up: 1000 bytes with 256-byte packets give 3 full packets and
            // a remainder of 232, so 4.
            long sizePacket = size % packetSize;
            totalPackets = (int) size / packetSize;
            if (sizePacket > 0)
            {
                totalPackets++;
            }
        }

        public virtual int read(byte[] packet, int packetIndex)
        {
            // Packet index 2 with packet size 256 reads from byte 512. Any exception from the read
            // returns -1.
            int offset = packetIndex * packetSize;
            int n = -1;
            try
            {
                n = read(packet, offset, packetSize);
            }
            catch (System.Exception)
            {
            }
            return n;
        }

        public virtual void close()
        {
            file = null;
        }
    }
}
