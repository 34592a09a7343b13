using System;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using GALRALIX;
using Xunit;

namespace GALRALIX.Tests
{
	public class StartTests
	{
		[Fact]
		public void StartShowsTheLoadersRefusalInTheStatusBarAndDisablesNewAndOpen()
		{
			// The program's start (EntryPoint.Main's mainApp.Run) on a UI thread of its own.
			Thread ui = new Thread(delegate () { Manager.GUIFactory.CreateMainApp().Run(); });
			ui.SetApartmentState(ApartmentState.STA);
			ui.IsBackground = true;
			ui.Start();

			Form form = null;
			Func<string, object> pane = name => typeof(PDAConstructor).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance)
				.GetValue(form.GetType().GetField("constructor", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
			string refusal = null, status = null;
			for (DateTime end = DateTime.Now.AddMinutes(1); (refusal == null || status != refusal) && DateTime.Now < end; Thread.Sleep(100))
			{
				form = Manager.GUIFactory.MainForm;
				if (form != null && form.IsHandleCreated)
				{
					refusal = Common.ResourceManager.GetString("PDAConstructor.ctor.UnableLoadCore");
					status = (string)form.Invoke((Func<string>)(() => ((StatusBarPanel)pane("statusBarPanel2")).Text));
				}
			}
			try
			{
				// The loader refuses the licence after listing its plug-ins (Options > Plugins).
				Assert.Equal(refusal, status);
				Assert.False(Common.Loader.IsInitialized);
				Assert.NotEmpty(Common.Options.Plugins.PluginItems);
				form.Invoke((MethodInvoker)delegate
				{
					Assert.False(((ToolStripMenuItem)pane("menuItemNew")).Enabled);
					Assert.False(((ToolStripMenuItem)pane("menuItemOpen")).Enabled);
				});
			}
			finally
			{
				form.Invoke((MethodInvoker)form.Close);
			}
			Assert.True(ui.Join(30000));
		}

		[Fact]
		public void TheMainWindowShownAfterTheRefusalStaysWhenItsFirstActivationComesLate()
		{
			MainWindow.Run(delegate
			{
				// The refusal's path: no welcome, then the manager shows the main window.
				Common.Manager.ShowWelcome = false;
				ManagerProxy.Instance.OnMainFormShow();
				Assert.True(MainWindow.Form.Visible);

				// The window system's first activation, late where there is no window manager.
				typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(MainWindow.Form, new object[] { EventArgs.Empty });
				Assert.True(MainWindow.Form.Visible);
				MainWindow.Form.Visible = false;
			});
		}
	}
}
