using System;
using System.Windows.Forms;

namespace GALRALIX.GUI.Interfaces
{
	/// <summary>
	/// The About box of an edition: the program version, the licence line and the hardware id.
	/// </summary>
	public interface IAboutForm
	{
		void Show();

		void ShowAsModal(Form parentForm);

		Version Version { set; }

		string License { get; set; }

		string HardwareID { get; set; }
	}
}
