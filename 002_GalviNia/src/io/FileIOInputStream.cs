/*
 * Reads a file one line at a time and turns each line into a header of type T with a
 * HeaderConverter built from the given class. read returns default(T) at end of file, and close
 * disposes the stream and then the reader.
 */
using System;
using System.IO;
using System.Text;
using TorneLor.io;
using GalviNia.message;

namespace GalviNia.io
{
    public class FileIOInputStream<T, H> 
        where T : Header<H, T>
        where H : Message<T, H>
    {
        private readonly IFileConverter<H, T> converter;
        private readonly Stream input;
        private readonly StreamReader reader;

        private int rowCounter;

        public FileIOInputStream(AFile file, Type headerClass)
        {
            this.input = file.OpenFile(false);
            // Reads ISO-8859-1, the encoding FileIO writes and reads the files with.
            this.reader = new StreamReader(input, Encoding.GetEncoding("ISO-8859-1"));
            this.converter = new HeaderConverter<H,T>(headerClass);
            this.rowCounter = 0 ;
        }

        public virtual T read()
        {

            T label = default(T);
            string line = reader.ReadLine();

            if (line != null)
            {
                // Row numbers start at zero and go up once for each line read.
                label = converter.convert(line, rowCounter++);
            }
            return label;
        }

        public virtual void close ()
        {
            input?.Dispose();
            reader?.Dispose();
        }

    }
}
