/*
 * Builds an about dialog through the GUI factory and fills it with the hardware identifier,
 * license text and this assembly's version before it is shown. License is a plain holder whose
 * string fields start empty.
 */
using System;
using System.Windows.Forms;
using System.Reflection;
using GALRALIX.GUI.Interfaces;

namespace GALRALIX.Logic
{
	public class AboutForm
	{
		private IAboutForm aboutForm = null;
		public AboutForm()
		{
			this.aboutForm = Manager.GUIFactory.CreateAboutForm();
			this.aboutForm.HardwareID = NLib.HardwareId();
			if (Common.Loader!=null)
			{
				// Any exception while reading the registration's license info is shown as "Expired
				// version", while a null loader gives "Undefined".
				try
				{
					this.aboutForm.License = Common.Loader.Registration.LicenseInfo;
				}
				catch(Exception)
				{
					this.aboutForm.License = "Expired version";
				}
			}
			else
			{
				this.aboutForm.License = "Undefined";
			}
			this.aboutForm.Version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
		}

		// Show the form
		public void Show()
		{
			this.aboutForm.Show();
		}
		// Show the form as a modal dialog box.
		public void ShowAsModal(Form parentForm)
		{
			this.aboutForm.ShowAsModal(parentForm);
		}
	}

	public class License
	{
		public string HardwareId = "";
		public string RegistrationInfo = "";
		public string User = "";
		public string Organisation = "";
		public string Custom = "";
	}

}
