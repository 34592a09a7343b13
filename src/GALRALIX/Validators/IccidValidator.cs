/*
 * Validates an ICCID string: CheckLength accepts either of two lengths, 19 or 20, through
 * LengthChecker, and CheckFormat hands the string to PinPukValidChecker.FormatIsValid.
 */
using Utils;

namespace GALRALIX.Validators
{
	/// <summary>
	/// Summary description for IccidValidator.
	/// </summary>
	internal class IccidValidator
	{
        private const int expectedLength1_ = 19;
        private const int expectedLength2_ = 20;

        public static LengthCheckResult CheckLength(string iccid)
        { return LengthChecker.CheckLength(iccid, expectedLength1_, expectedLength2_); }


        public static bool CheckFormat(string imsi)
        { return PinPukValidChecker.FormatIsValid(imsi); }
	}
}
