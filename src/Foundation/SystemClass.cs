using System.Windows.Forms;

namespace Foundation
{
	/// <summary>
	/// Messages to the user from code that has no window of its own: shown over the active form.
	/// </summary>
	public class SystemClass
	{
		public static DialogResult ShowMessageBox(string text, string caption)
		{
			return ShowMessageBox(text, caption, MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1);
		}

		public static DialogResult ShowMessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			Form owner = Form.ActiveForm;
			if (owner != null && owner.InvokeRequired)
			{
				return (DialogResult)owner.Invoke(new ShowDelegate(ShowMessageBox), text, caption, buttons, icon, defaultButton);
			}
			if (owner != null)
			{
				return MessageBox.Show(owner, text, caption, buttons, icon, defaultButton);
			}
			return MessageBox.Show(text, caption, buttons, icon, defaultButton);
		}

		private delegate DialogResult ShowDelegate(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton);
	}
}
