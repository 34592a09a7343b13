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
		public void StartShowsTheLoadersRefusalInTheStatusBarDisablesNewAndOpenAndALateFirstActivationKeepsTheWindow()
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
			bool shown = false;
			for (DateTime end = DateTime.Now.AddMinutes(1); (refusal == null || status != refusal || !shown) && DateTime.Now < end; Thread.Sleep(100))
			{
				form = Manager.GUIFactory.MainForm;
				if (form != null && form.IsHandleCreated)
				{
					if (refusal == null)
					{
						// A second after the refusal the manager shows the window (LoaderInit.Loader_ErrorInitialized).
						Common.Manager.MainFormDone += delegate { shown = true; };
					}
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
					// The window system's first activation, late where there is no window manager,
					// leaves the shown window shown.
					typeof(Form).GetMethod("OnActivated", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { EventArgs.Empty });
					Assert.True(form.Visible);
				});
			}
			finally
			{
				form.Invoke((MethodInvoker)form.Close);
			}
			Assert.True(ui.Join(30000));
		}
	}
}
