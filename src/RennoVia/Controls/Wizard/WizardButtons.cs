namespace RennoVia.Controls.Wizard
{
	/// <summary>
	/// The buttons of a <see cref="WizardControl"/>. The pages spell them several ways; every
	/// spelling of a button has that button's value.
	/// </summary>
	public enum WizardButtons
	{
		Back = 0,
		BACK = Back,
		BUTTON_Back = Back,

		Next = 1,
		NEXT = Next,
		btnNext = Next,
		Btn_next = Next,
		BUTTON_Next = Next,

		Cancel = 2,
		CANCEL = Cancel,

		Finish = 3
	}
}
