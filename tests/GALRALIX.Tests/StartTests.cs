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
		public void LoaderRefusesTheLicenceAndReportsItsPlugins()
		{
			Program.Start();
			string error = null;
			int plugins = 0;
			var done = new ManualResetEvent(false);
			var loader = new GALRALIX.PluginManager.Loader();
			loader.PluginFound += delegate { plugins++; };
			loader.Initialized += delegate { done.Set(); };
			loader.ErrorInitialized += delegate (string message) { error = message; done.Set(); };

			loader.Initialize(Common.Service, "", new System.Version(1, 0, 0, 0));

			Assert.True(done.WaitOne(30000));
			Assert.Equal("PDAConstructor.ctor.UnableLoadCore", error);
			Assert.False(loader.IsInitialized);
			Assert.True(plugins > 0);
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
