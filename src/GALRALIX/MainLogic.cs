/*
 * Creates the file commands, exposed through FileCommands, and the loader and command-line
 * handlers, which hook manager events when they are constructed.
 */
using GALRALIX.Logic;

namespace GALRALIX
{
    public class MainLogic 
    {
        private FileCommands fileCommands;
        public FileCommands FileCommands { get { return fileCommands; } }

        public MainLogic()
        {
            this.fileCommands = new Logic.FileCommands();
            this.loaderInit = new Logic.LoaderInit();
            this.commandLine = new Logic.CommandLine();
        }

        private LoaderInit loaderInit;
        private CommandLine commandLine;
    }
}
