namespace Utils
{
	/// <summary>
	/// Checks the PIN and PUK codes typed for a SIM card (and the digit format of IMSI and ICCID
	/// numbers): digits only; a PIN has 4 to 8 digits, a PUK 8.
	/// </summary>
	public static class PinPukValidChecker
	{
		public enum Validation
		{
			Pin,
			Puk
		}

		/// <summary>
		/// NONE: nothing typed yet; VALID: the length fits; INVALID: it does not.
		/// </summary>
		public enum Status
		{
			NONE,
			VALID,
			INVALID
		}

		public const int PinMinLength = 4;
		public const int PinMaxLength = 8;
		public const int PukLength = 8;

		/// <summary>
		/// True when the text holds only the digits 0-9; an empty text is valid.
		/// </summary>
		public static bool FormatIsValid(string text)
		{
			foreach (char c in text)
			{
				if (c < '0' || c > '9')
				{
					return false;
				}
			}
			return true;
		}

		public static Status PinPukLengthValidation(Validation type, string text)
		{
			if (text.Length == 0)
			{
				return Status.NONE;
			}

			int min = (type == Validation.Pin) ? PinMinLength : PukLength;
			int max = (type == Validation.Pin) ? PinMaxLength : PukLength;
			return (min <= text.Length && text.Length <= max) ? Status.VALID : Status.INVALID;
		}
	}
}
