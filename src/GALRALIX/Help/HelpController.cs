using System;
using System.Diagnostics;

namespace GALRALIX.Help
{
	/// <summary>
	/// Keeps at most one help viewer open at a time, launched from the given file path.
	/// </summary>
	internal class HelpController
	{
		private Process helpProcess_;



		public void ShowHelp(string helpFullPath)
		{
			if (IsHelpLaunched())
				return;

			// Process.Start can return null when no new process is started, for example when an
			// existing one is reused; then no exit handler is attached and help can be launched
			// again.
			// Mono's shell start runs only programs: elsewhere the desktop's opener shows the document.
			helpProcess_ = Environment.OSVersion.Platform == PlatformID.Win32NT
				? Process.Start(helpFullPath)
				: Process.Start("xdg-open", "\"" + helpFullPath + "\"");
			if (helpProcess_ != null)
				helpProcess_.Exited += new EventHandler(OnHelpClosed);
		}



		/// <summary>
		/// Help counts as open only while the process handle exists and has not exited.
		/// </summary>
		private bool IsHelpLaunched()
		{
			if (helpProcess_ == null)
				return false;

			return !helpProcess_.HasExited;
		}



		private void OnHelpClosed(object sender, EventArgs e)
		{
			helpProcess_ = null;
		}
	}
}
