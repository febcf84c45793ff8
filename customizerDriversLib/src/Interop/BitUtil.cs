/*
 * Static helpers that read and rewrite bit fields inside a 32-bit flags word. Each returns the new
 * word rather than changing the caller's variable, so callers must assign the result back.
 */
namespace customizerDriversLib.Interop
{
	public static class BitUtil
	{
		public static uint GetBitsValue( int startingBit, int bitMask, uint flags )
		{
			return (( flags >> startingBit ) & (uint)bitMask);
		}

		public static uint ClearAndSetBits( int startingBit, int clearBitMask, int value, uint flags )
		{
			uint ret = ClearBits( startingBit, clearBitMask, flags );
			// Masking the value stops extra bits from leaking past the field. For example,
			// startingBit 4, mask 0x3 and value 5 write only 01 into bits 4 and 5.
			ret = SetBits( startingBit, value & clearBitMask, ret );
			return ret;
		}

		public static uint SetClearBit( bool set, int bit, uint flags )
		{
			uint ret;
			if ( set )
			{
				ret = SetBits( bit, 1, flags );
			}
			else
			{
				ret = ClearBits( bit, 1, flags );
			}
			return ret;
		}

		public static uint SetBits( int startingBit, int onesBitMask, uint flags )
		{
			flags |= (uint)( onesBitMask << startingBit );
			return flags;
		}

		public static uint ClearBits( int startingBit, int onesBitMask, uint flags )
		{
			flags &= (uint)~( onesBitMask << startingBit );
			return flags;
		}
	}
}
