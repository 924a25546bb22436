/*
 * Stores how many integer and fraction digits a coordinate has, 3 and 5 by default, and prints the
 * two counts joined by string table entry 13898.
 */
namespace CamPrecision
{
	public class CoordinateDigits
	{
		public int IntegerDigits;
		public int FractionDigits;
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public CoordinateDigits()
		{
			IntegerDigits = 3;
			FractionDigits = 5;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return IntegerDigits.ToString() + Resources2.StringTable.Get(13898) + FractionDigits.ToString();
		}
	}
}
