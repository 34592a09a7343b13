namespace GALRALIX.Validators
{
	/// <summary>
	/// Outcome of LengthChecker: within the bounds, too short or too long.
	/// </summary>
	public enum LengthCheckResult
	{
		Full,
		NotEnough,
		Longer
	}
}
