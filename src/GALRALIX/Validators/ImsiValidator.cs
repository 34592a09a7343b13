/*
 * Checks a string's length against a fixed 15 through LengthChecker, and its format through
 * PinPukValidChecker.
 */
using Utils;

namespace GALRALIX.Validators
{
	internal class ImsiValidator
	{
		private const int expectedLength_ = 15;
		public static LengthCheckResult CheckLength(string imsi)
		{
			return LengthChecker.CheckLength( imsi, expectedLength_ );
		}

		public static bool CheckFormat(string imsi)
		{
			return PinPukValidChecker.FormatIsValid( imsi );
		}
	}
}
