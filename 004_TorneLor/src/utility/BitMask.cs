/*
 * Tracks 1-based bit positions in two int masks, one for success and one for failure, and prints
 * them as comma lists. Mask and SuccessMask read and write the same field. setMaskState moves the
 * given bits into one mask and out of the other. getMaskState asks BitMaskUtility.getState, which
 * checks success first, so bits found in both masks report success.
 */
using System;

namespace TorneLor.utility
{
	/// <summary>
	/// <para>Classe que organiza mascara de posicoes setadas.
	/// Cada posicao esta no lugar do bit npesimo setado pelo comando do sistema:Integer.toBinaryString.
	/// Os bits comecam em 1 e tambem existe uma mascara de mencoes falhas.</para>
	/// </summary>
	public class BitMask
	{
		private int failureMask = 0;
		private int successMask = 0;

		public virtual int Mask
		{
			get
			{
				return successMask;
			}
			set
			{
				this.successMask = value;
			}
		}

		public virtual int SuccessMask
		{
			get
			{
				return successMask;
			}
			set
			{
				this.successMask = value;
			}
		}

		public virtual int FailureMask
		{
			get
			{
				return failureMask;
			}
			set
			{
				this.failureMask = value;
			}
		}

        public override string ToString()
        {
            string successText = getBitText(successMask);
            string failureText = getBitText(failureMask);
            String text = null;
            if (failureText == null)
            {
                text = StringUtility.format("MASK=%s", successText == null ? "0" : successText);
            }
            else
            {
                text = StringUtility.format("SUCCESS=%s\nFAILURE=%s", successText == null ? "0" : successText,
                        failureText == null ? "0" : failureText);
            }
            return text;
        }

    /// <summary>
    /// Walks the mask from its lowest bit and counts positions from 1, so 10 (binary 1010) gives
    /// "2,4". A mask of 0 gives null, which ToString prints as "0".
    /// </summary>
    public static String getBitText(int mask)
    {
    	if (mask == 0)
    	{
    		return null;
    	}
    	int count = 0;
    	AStringBuilder buffer = new AStringBuilder();
    	while (mask != 0)
    	{
    		bool set = (mask % 2) != 0;
    		mask /= 2;
    		count++;
    		if (set)
    		{
    			if (buffer.Length > 0)
    			{
    				buffer.Append(",");
    			}
    			buffer.Append(count);
    		}
    	}
    	return buffer.ToString();
    }

    public static long getLongBit(int index)
    {
        // index counts from 1: index 1 gives 1 and index 3 gives 4.
        return (long) Math.Pow(2.0, index - 1);
    }

    public static int getIntBit(int index)
    {
        // Index 32 gives 2^31, which the cast to int turns into int.MinValue, the sign bit, in the
        // default unchecked context.
        return (int) getLongBit(index);
    }

    public virtual void clear()
    {
    	this.successMask = 0;
    	this.failureMask = 0;
    }

    /// <summary>
    /// Only the success mask changes; failure bits stay as they were.
    /// </summary>
    public virtual void setMaskBit(int bitmask, bool set)
    {
        this.successMask = BitMaskUtility.setBitSet(bitmask, this.successMask, set);
    }

    public virtual int getMaskState(int bitmask)
    {
        return BitMaskUtility.getState(bitmask, this.successMask, this.failureMask);
    }

    public virtual void setMaskState(int bitmask, bool success)
    {
        this.successMask = BitMaskUtility.setBitSet(bitmask, this.successMask, success);
        this.failureMask = BitMaskUtility.setBitSet(bitmask, this.failureMask, !success);
    }
	}
}
