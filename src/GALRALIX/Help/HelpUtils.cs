/*
 * Builds the full path of the help document and the how-to document that sit in a Help folder
 * beside the running executable, choosing the file by the edition held in Common.Service. The two
 * methods share the same case layout and differ only in file names.
 */
using System;
using Model.Data;
using System.IO;
using System.Windows.Forms;

namespace GALRALIX.Help
{
    class HelpUtils
    {
        /// <summary>
        /// Throws for any edition other than SimSeizure, DeviceSeizure, DeviceSeizureLite and the
        /// program's own editions (Zalvetor, Device7, Analyvist).
        /// </summary>
        public static string GetHelpFullPath ( )
        {
            // Every case either assigns a path or throws, so this empty starting value is never
            // returned.
            string path = "";

                switch ( Common.Service ) {
                    case ServiceEnum.SimSeizure:
                    // The path is built by string concatenation, giving "<executable
                    // folder>\Help\SimSeizure.chm"; the folder name carries no trailing separator,
                    // so the leading backslash is needed.
                    path = Path.GetDirectoryName ( Application.ExecutablePath ) + "\\Help\\SimSeizure.chm";
                    	break;
                    case ServiceEnum.DeviceSeizure:
                    path = Path.GetDirectoryName ( Application.ExecutablePath ) + "\\Help\\DeviceSeizure.chm";
                    	break;
                    case ServiceEnum.DeviceSeizureLite:
                    path = Path.GetDirectoryName ( Application.ExecutablePath ) + "\\Help\\DS_Lite.chm";
                    	break;
                    // The program's own editions ship their help as a plain HTML document.
                    case ServiceEnum.Zalvetor:
                    case ServiceEnum.Device7:
                    case ServiceEnum.Analyvist:
                    // The edition's enum name becomes the file name, so Device7 gives "<executable
                    // folder>\Help\Device7.html".
                    path = Path.Combine ( Path.GetDirectoryName ( Application.ExecutablePath ), "Help", Common.Service + ".html" );
                    	break;
                    default:
                        throw new Exception("Not selected configuration");
                }

            return path;
        }
        /// <summary>
        /// Uses the same edition mapping as GetHelpFullPath with a HowTo suffix; Analyvist, for
        /// example, gives "Help\AnalyvistHowTo.html". Any other edition throws the same exception.
        /// </summary>
        public static string GetHowToFullPath ( )
        {
            string path = "";

                switch ( Common.Service ) {
                    case ServiceEnum.SimSeizure:
                    path = Path.GetDirectoryName ( Application.ExecutablePath ) + "\\Help\\SimSeizureHowTo.chm";
                    	break;
                    case ServiceEnum.DeviceSeizure:
                    path = Path.GetDirectoryName ( Application.ExecutablePath ) + "\\Help\\DeviceSeizureHowTo.chm";
                    	break;
                    case ServiceEnum.DeviceSeizureLite:
                    path = Path.GetDirectoryName ( Application.ExecutablePath ) + "\\Help\\DS_LiteHowTo.chm";
                    	break;
                    case ServiceEnum.Zalvetor:
                    case ServiceEnum.Device7:
                    case ServiceEnum.Analyvist:
                    path = Path.Combine ( Path.GetDirectoryName ( Application.ExecutablePath ), "Help", Common.Service + "HowTo.html" );
                    	break;
                default:
                    throw new Exception("Not selected configuration");
                }

            return path;
        }
    }
}
