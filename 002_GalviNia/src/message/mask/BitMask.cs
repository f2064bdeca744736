/*
 * Holds two int bit masks, a success mask and a failure mask, and offers static helpers that
 * build, print and shift masks using 1-based bit positions. Mask and SuccessMask read and write
 * the same field. The single-mask instance tests and setters go to BitMaskUtility with the success
 * mask only, while getMaskState and setMaskState use both masks. getBitText feeds ToString, and
 * getIntBitMask builds a mask from positions through getIntBit and getLongBit.
 */
namespace GalviNia.message.mask {
	
	using System;
	using AStringBuilder = TorneLor.utility.AStringBuilder;
	using BitMaskUtility = TorneLor.utility.BitMaskUtility;
	using StringUtility = GalviNia.utility.StringUtility;
	
	public class BitMask {
		
		private int failureMask;
		
		private int successMask;
		
		public virtual int Mask {
			
			get {
				return successMask;
			}
			
			set {
				this.successMask = value;
			}
		}
		
		public virtual int SuccessMask {
			
			get {
				return successMask;
			}
			
			set {
				this.successMask = value;
			}
		}
		
		public virtual int FailureMask {
			
			get {
				return failureMask;
			}
			
			set {
				this.failureMask = value;
			}
		}

		/// <summary>
		/// A zero failure mask gives one line, "MASK=" followed by the success positions or "0".
		/// Otherwise both masks are printed on two lines, for example success 5 and failure 2 give
		/// "SUCCESS=1,3" and "FAILURE=2".
		/// </summary>
		public override string ToString() {
			
			string success = getBitText(successMask);
			
			string failure = getBitText(failureMask);
			
			if (failure == null) {
				return StringUtility.format("MASK=%s", new Object[]{success == null ? "0" : success});
			} else {
				return StringUtility.format("SUCCESS=%s\nFAILURE=%s", new Object[]{success == null ? "0" : success, failure == null ? "0" : failure});
			}
		}
		
		/// <summary>
		/// Lists set bits as 1-based positions, lowest first, and returns null rather than an empty
		/// string for zero. For example, 5 (binary 101) gives "1,3". A negative mask ends because
		/// division truncates toward zero, so -5 also gives "1,3".
		/// </summary>
		public static string getBitText(int mask) {
			
			if (mask == 0) {
				return null;
			}
			
			int i = 0;
			
			AStringBuilder builder = new AStringBuilder();
			
			while (mask != 0) {
				
				bool afterMask = mask % 2 != 0;
				
				mask /= 2;
				
				i ++;
				
				if (afterMask) {
					
					if (builder.Length > 0) {
						builder.Append(",");
					}
					
					builder.Append(i);
				}
			}
			
			return builder.ToString();
		}
		
		public static long getLongBit(int index) {
			
			// Index 1 gives 1 and index 3 gives 4. Index 0 gives 0, because 2 to the power -1 is
			// 0.5, which the cast truncates.
			return (long) Math.Pow(2, index - 1);
		}
		
		public static int getIntBit(int index) {
			
			return (int) getLongBit(index);
		}
		
		/// <summary>
		/// ORs the bit of each 1-based index, so indexes 1 and 3 give 5, and a repeated index
		/// changes nothing. A null or empty array gives 0.
		/// </summary>
		public static int getIntBitMask(params int[] indexes) {
			
			int mask = 0;
			
			if (indexes != null && indexes.Length > 0) {
				
				return System.Linq.Enumerable.Aggregate<int, int>(indexes, mask, delegate(int current, int t) {	return current | getIntBit(t);	});
			}
			
			return mask;
		}
		
		public virtual void clear() {
			
			this.successMask = 0;
			
			this.failureMask = 0;
		}
		
		public virtual bool isAlmostOneBitSet(int bitmask) {
			
			return BitMaskUtility.isAlmostOneBitSet(bitmask, this.successMask);
		}

		public virtual bool areBitsSet(int bitmask) {
			
			return BitMaskUtility.areBitsSet(bitmask, this.successMask);
		}
		
		public virtual void setMaskBit(int bitmask, bool set) {
			
			this.successMask = BitMaskUtility.setBitSet(bitmask, this.successMask, set);
		}
		
		public virtual int getMaskState(int bitmask) {
			
			return BitMaskUtility.getState(bitmask, this.successMask, this.failureMask);
		}

		/// <summary>
		/// Passes opposite flags for the success mask and the failure mask, so the same bits are
		/// recorded in both masks with opposite settings.
		/// </summary>
		public virtual void setMaskState(int bitmask, bool success) {
			
			this.successMask = BitMaskUtility.setBitSet(bitmask, this.successMask, success);
			
			this.failureMask = BitMaskUtility.setBitSet(bitmask, this.failureMask, !success);
		}
		
		public static int rightShift(int mask, int positions) {
			
			// A zero or negative count returns the mask unchanged. C# uses only the low five bits
			// of an int shift count, so 32 positions shifts by 0. The shift is arithmetic and
			// keeps the sign.
			if (positions > 0) {
				return mask >> positions;
			}
			
			return mask;
		}
		
		public static int leftShift(int mask, int positions) {
			
			if (positions > 0) {
				return mask << positions;
			}
			
			return mask;
		}
		
	}
	
}
