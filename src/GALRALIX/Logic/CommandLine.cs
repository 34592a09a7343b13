/*
 * Reads the process command line for two things: a logging switch, checked by the static SetLog,
 * and a file to open at start-up. An instance subscribes in its constructor to the manager's
 * MainFormDone event. When that event fires and the loader is initialized, the first argument
 * ending in the current service's file extension is opened and the welcome screen is turned off.
 * GetOpenFileName runs the same scan without opening anything, for callers that only need the
 * path.
 */
using System;


namespace GALRALIX.Logic
{
    public class CommandLine
    {
        /// <summary>
        /// Relative path, so when logging is switched on the log file is created in the process's
        /// current directory.
        /// </summary>
        private const string log_name = "p2ds_gui.log";
        public CommandLine()
        {
            Common.Manager.MainFormDone += new EventHandler(Manager_MainFormDone);
        }

        /// <summary>
        /// Returns true and starts a trace log when the command line contains " /L" or " -L" in any
        /// letter case. The whole line is upper-cased first, so " /l" matches too, as does any
        /// argument that merely begins with those letters, such as " /LOG". The leading space means
        /// the switch must follow a space. Once the listener is added, the environment details
        /// below are written to that file.
        /// </summary>
        public static bool SetLog()
        {
            string cl = System.Environment.CommandLine.ToUpper();
            bool setLog = (cl.IndexOf(" /L") != -1 || cl.IndexOf(" -L") != -1);
            if (setLog)
            {
                System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(log_name));
                System.Diagnostics.Trace.WriteLine("Application started in " + System.DateTime.Now);
                System.Diagnostics.Trace.WriteLine("Application Version: " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major + "." +
                                                                              System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor);
                System.Diagnostics.Trace.WriteLine("Current Directory: " + System.Environment.CurrentDirectory);
                System.Diagnostics.Trace.WriteLine("MachineName: " + System.Environment.MachineName);
                System.Diagnostics.Trace.WriteLine("Platform: " + System.Environment.OSVersion.Platform);
                System.Diagnostics.Trace.WriteLine("ServicePack: " + System.Environment.OSVersion.ServicePack);
                System.Diagnostics.Trace.WriteLine("Version.Build: " + System.Environment.OSVersion.Version.Build);
                System.Diagnostics.Trace.WriteLine("Version.Major: " + System.Environment.OSVersion.Version.Major);
                System.Diagnostics.Trace.WriteLine("Version.Minor: " + System.Environment.OSVersion.Version.Minor);
                System.Diagnostics.Trace.WriteLine("Version.Revision: " + System.Environment.OSVersion.Version.Revision);
                System.Diagnostics.Trace.WriteLine("VersionString: " + System.Environment.OSVersion.VersionString);

                System.Diagnostics.Trace.WriteLine("ProcessorCount: " + System.Environment.ProcessorCount);
                System.Diagnostics.Trace.WriteLine("UserDomainName: " + System.Environment.UserDomainName);
                System.Diagnostics.Trace.WriteLine("UserName: " + System.Environment.UserName);
                System.Diagnostics.Trace.WriteLine("WorkingSet: " + System.Environment.WorkingSet);

                // Setting AutoFlush to true because logging may crash application anywhere
                System.Diagnostics.Trace.AutoFlush = true;
            }
            return setLog;
        }

        /// <summary>
        /// Does nothing until the loader reports itself initialized. Arguments start at index 1
        /// because index 0 is the program path. EndsWith is case-sensitive, so an extension in a
        /// different letter case does not match. Only the first matching argument is opened, and
        /// the loop returns right after it.
        /// </summary>
        private void Manager_MainFormDone(object sender, EventArgs e)
        {                        
            if(!Common.Loader.IsInitialized)
                return;                                          
                                    
            // Opening file
            string[] args = System.Environment.GetCommandLineArgs();
            if(args.Length>1)
            {
                for(int i=1;i<args.Length;i++)
                {
                    if(args[i].EndsWith(Common.ResourceManager.ServiceToExtension(Common.Service)))
                    {
                        Common.MainLogic.FileCommands.OpenFile(args[i]);
                        Common.Manager.ShowWelcome = false;
                        return;
                    }
                }
            }                      
        }

        /// <summary>
        /// Same scan as Manager_MainFormDone, but it ignores the loader state and only returns the
        /// first matching argument. It returns an empty string when there are no arguments or none
        /// matches.
        /// </summary>
        public static string GetOpenFileName()
        {
            string[] args = System.Environment.GetCommandLineArgs();
            if(args.Length>1)
            {
                for(int i=1;i<args.Length;i++)
                {
                    if(args[i].EndsWith(Common.ResourceManager.ServiceToExtension(Common.Service)))
                    {
                        return args[i];
                    }
                }
            }
            return "";
        }
    }
}
