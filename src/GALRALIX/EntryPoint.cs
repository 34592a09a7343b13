/*
 * Enforces a single running copy through a named mutex built from a fixed GUID. A second copy
 * forwards the command-line file name to the running one and quits, with a message if that
 * hand-off throws. The first copy sets up logging, runs the main app and then releases the mutex.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using GALRALIX.GUI.Interfaces;
using GALRALIX.Logic;

namespace GALRALIX
{
	/// <summary>
	/// Application entry point
	/// </summary>
	public class EntryPoint
	{
		[STAThread]
		private static void Main()
		{
			Guid appGuid = new Guid( 3465186605u, 53558, 19186, 142, 251, 68, 85, 30, 243, 28, 53 );
			Mutex mutex = new Mutex( false, appGuid.ToString() );
			IMainApp mainApp = Manager.GUIFactory.CreateMainApp();

			// The wait lasts one millisecond, so false means another process already owns the
			// mutex.
			if( !mutex.WaitOne( 1, true ) )
			{
				try
				{
					RemoteObject.SendInstanceMessage( CommandLine.GetOpenFileName() );
				}
				catch( Exception )
				{
					MessageBox.Show(
						Common.ResourceManager.GetString( "MainForm.Main.MessageBox.Text" ),
						Common.ResourceManager.GetString( "Application.Name.Full" ) );
					mainApp.Exit();
				}
			}
			else
			{
				try
				{
					CommandLine.SetLog();
					mainApp.Run();
				}
				catch( Exception ex )
				{
					Trace.WriteLine( ex.Message + "\n" + ex.StackTrace );
					MessageBox.Show(
						ex.Message + "\n" + ex.StackTrace,
						Common.ResourceManager.GetString( "Application.Name.Full" ) );
				}
				mutex.ReleaseMutex();
			}
		}
	}
}
