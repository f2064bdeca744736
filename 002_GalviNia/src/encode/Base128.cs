/*
 * Packs arbitrary bytes into a printable 7-bit form and back. Each output byte carries 7 data bits
 * plus 0x20, so it lies in 0x20..0x9F, and an encoded block is framed by 0x02 and 0x03.
 * Base128Encoding and Base128Decoding drive the begin, per-byte and end calls. Those calls must
 * share one Base128Context, be started by the matching begin call and get their bytes strictly in
 * order, because the context carries leftover bits and the current shifts from one call to the
 * next.
 */
using System;
using System.Collections.Generic;

namespace GalviNia.encode
{
    public class Base128Context
    {
        private byte _ShiftLetf;
        private byte _ShiftRight;

        public byte Byte0 { get; set; }
        public byte Byte1 { get; set; }

        /// <summary>
        /// Setting 255 (a decrement below 0) stores 7 and setting 8 (an increment past 7) stores 0,
        /// so ++ and -- wrap the shift within 0..7; ShiftRight below wraps the same way.
        /// </summary>
        public byte ShiftLeft
        {
            get { return _ShiftLetf; }
            set
            {
                if (value == 255)
                {
                    _ShiftLetf = 7;
                }
                if (value == 8)
                {
                    _ShiftLetf = 0;
                }
                switch (value)
                {
                    case 8:
                    case 255:
                        {
                            break;
                        }
                    default:
                        {
                            _ShiftLetf = value;
                            break;
                        }
                }
            }
        }

        public byte ShiftRight
        {
            get { return _ShiftRight; }
            set
            {
                if (value == 8)
                {
                    _ShiftRight = 0;
                }
                if (value == 255)
                {
                    _ShiftRight = 7;
                }
                switch (value)
                {
                    case 8:
                    case 255:
                        {
                            break;
                        }
                    default:
                        {
                            _ShiftRight = value;
                            break;
                        }
                }
            }
        }
    }

    public class Base128
    {
        /// <summary>
        /// Returns null for an empty array, and a null array throws on Length; otherwise every 7
        /// input bytes become 8 output bytes. Example: the single byte 0x41 gives 02 40 60 03.
        /// </summary>
        public byte[] Base128Encoding(byte[] binMessage)
        {
            List<byte> @out = null;

            if (binMessage.Length > 0)
            {
                @out = new List<byte>();

                @out.Add(0x02);

                int code;
                var ctx = new Base128Context();
                beginBase128Encoding(ctx);
                for (var i = 0; i < binMessage.Length; i++)
                {
                    code = encodeBase128(ctx, binMessage[i]);
                    if (code != -1)
                    {
                        @out.Add((byte)(code));

                        // encodeBase128 puts its first output byte in the low byte. Every eighth
                        // call it puts a second one in the high byte. A call with only one output
                        // leaves the high byte 0, so nothing more is added.
                        code >>= 8;
                        if (code > 0)
                        {
                            @out.Add((byte)(code));
                        }
                    }
                }
                // Flushes the unsent low bits of the last input byte as one more output byte,
                // left-aligned in 7 bits; for 0x41 that is (0x41 << 6) as a byte = 0x40, plus 0x20
                // = 0x60.
                code = endBase128Encoding(ctx);
                if (code != -1)
                {
                    @out.Add((byte)(code));
                }

                @out.Add(0x03);
            }
            return ((@out == null) ? null : @out.ToArray());
        }

        /// <summary>
        /// Skips the first and last byte as frame markers without checking them. Each run of 8
        /// inner bytes yields 7 output bytes; input of length 1 or 2 yields an empty array and
        /// empty input yields null.
        /// </summary>
        public byte[] Base128Decoding(byte[] base128Message)
        {
            List<byte> @out = null;

            if (base128Message.Length > 0)
            {
                @out = new List<byte>();

                int code;
                var ctx = new Base128Context();
                beginBase128Decoding(ctx);
                for (var i = 1; i < (base128Message.Length - 1); i++)
                {
                    code = decodeBase128(ctx, base128Message[i]);
                    if (code != -1)
                    {
                        @out.Add((byte)code);
                    }
                }
                code = endBase128Decoding(ctx);
                if (code != -1)
                {
                    @out.Add((byte)code);
                }
            }
            return ((@out == null) ? null : @out.ToArray());
        }

        public void beginBase128Encoding(Base128Context ioCtx)
        {
            ioCtx.Byte0 = 0x00;
            ioCtx.Byte1 = 0x00;
            ioCtx.ShiftRight = 1;
            ioCtx.ShiftLeft = 7;
        }

        public void beginBase128Decoding(Base128Context ioCtx)
        {
            ioCtx.Byte0 = 0x00;
            ioCtx.Byte1 = 0x00;
            ioCtx.ShiftRight = 7;
            ioCtx.ShiftLeft = 0;
        }

        public int endBase128Encoding(Base128Context ioCtx)
        {
            if (ioCtx.ShiftRight != 1)
            {
                return ((((byte)(ioCtx.Byte0 << ioCtx.ShiftLeft)) & 0x7f) + 0x20);
            }
            return -1;
        }

        public int decodeBase128(Base128Context ioCtx, byte inVal)
        {
            // The first byte of each group of 8 only loads its 7 bits, because no whole output
            // byte is available yet.
            if (ioCtx.ShiftLeft == 0)
            {
                ioCtx.Byte1 = (byte)(inVal - 0x20);
                ioCtx.ShiftLeft++;
                ioCtx.ShiftRight--;
                return -1;
            }

            ioCtx.Byte0 = ioCtx.Byte1;
            ioCtx.Byte1 = (byte)(inVal - 0x20);

            var bt = ioCtx.ShiftRight;
            // Combines the previous value's low bits, shifted up, with the top bits of the new
            // one, and the caller keeps only the low 8 bits. Example: for 40 60, Byte0=0x20 and
            // Byte1=0x40; shifts 1 and 6 give 0x40|0x01 = 0x41.
            var nResult = (ioCtx.Byte0 << ioCtx.ShiftLeft++) | (ioCtx.Byte1 >> bt);
            // After the eighth byte of a group ShiftLeft wraps to 0 and ShiftRight to 7, so the
            // next byte starts a new group.
            ioCtx.ShiftRight--;

            return (short)nResult;
        }

        public int encodeBase128(Base128Context ioCtx, byte inVal)
        {
            var bytes = new byte[2];
            var index = 0;

            // ShiftRight is 0 after seven inputs, when the seventh byte still has 7 unsent bits.
            // Those bits go out first, so this call returns two bytes.
            if (ioCtx.ShiftRight == 0)
            {
                bytes[index] = (byte)(ioCtx.Byte0 & 0x7f);
                ioCtx.ShiftRight++;
                ioCtx.ShiftLeft--;
                bytes[index++] += 0x20;
            }
            else
            {
                bytes[1] = 0x00;
            }
            if (ioCtx.ShiftRight == 1)
            {
                ioCtx.Byte0 = inVal;
                // At the start of a group this sends the top 7 bits and keeps the byte, so that
                // its lowest bit leads the next output.
                bytes[index] = (byte)((ioCtx.Byte0 >> 1) & (0x7f));
            }
            else
            {
                ioCtx.Byte1 = inVal;
                // Moves the previous byte's remaining low bits up and fills the rest of the 7 bits
                // with the top of the new byte. Example: on the second call ShiftLeft is 6 and
                // ShiftRight is 2, so 1 old bit and 6 new bits.
                bytes[index] = (byte)(ioCtx.Byte0 << ioCtx.ShiftLeft);
                bytes[index] |= (byte)(ioCtx.Byte1 >> ioCtx.ShiftRight);
                bytes[index] &= 0x7f;
                ioCtx.Byte0 = ioCtx.Byte1;
            }
            ioCtx.ShiftRight++;
            ioCtx.ShiftLeft--;
            bytes[index] += 0x20;

            // BitConverter uses the machine byte order; on little-endian machines bytes[0] is the
            // low byte that the caller emits first.
            return BitConverter.ToUInt16(bytes, 0);
        }

        public int endBase128Decoding(Base128Context ioCtx)
        {
            // No flush is needed here, because decodeBase128 consumes the encoder's final padding
            // byte as the low bits of the last decoded byte.
            return -1;
        }
    }
}
