using System;

namespace RennoVia.Controls.Wizard
{
	/// <summary>
	/// A page the <see cref="WizardControl"/> can show: the navigation calls and the jump codes.
	/// </summary>
	public interface IWizardPage
	{
		WizardControl Wizard { get; set; }

		int NextPage { get; set; }

		int BackPage { get; set; }

		void OnEnterPage(EventArgs args, int PrevPage);

		void OnLeavePage(EventArgs args);

		void OnNext(EventArgs args, ref int pageNext);

		void OnBack(EventArgs args, ref int pageBack);

		void OnCancel(EventArgs args);
	}
}
