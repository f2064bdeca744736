/*
 * Holds two integer values with no logic of its own.
 */
namespace GalviNia.io.modem
{
    public class GPRSBuffer
    {
        public virtual int FirstValue { get; set; }
        public virtual int SecondValue { get; set; }
    }
}
