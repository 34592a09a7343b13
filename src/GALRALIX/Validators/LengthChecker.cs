/*
 * Classifies a string's length against an inclusive minimum and maximum. The one-length overload
 * passes its value as both bounds, so only that exact length counts as Full.
 */
using System;

namespace GALRALIX.Validators
{
  class LengthChecker
  {
    public static LengthCheckResult CheckLength(string text, int validationLength)
    {
      return CheckLength(text, validationLength, validationLength);
    }

    public static LengthCheckResult CheckLength(string text, int validationLengthMin, int validationLengthMax)
    {
      if (validationLengthMin > validationLengthMax)
      {
        throw new ArgumentException("Invalid length range recieved.");
      }
      int len = text.Length;
      
      // With bounds 3 and 5, length 4 is Full, 2 is NotEnough and 6 is Longer.
      if (validationLengthMin <= len && len <= validationLengthMax)
      {
        return LengthCheckResult.Full;
      }
      else if (len < validationLengthMin)
      {
        return LengthCheckResult.NotEnough;
      }
      else
      {
        return LengthCheckResult.Longer;
      }
    }
  }
}
