/*
 * Holds four Unicode strings describing a detected device, laid out sequentially for marshaling to
 * native code.
 */
using System.Runtime.InteropServices;

namespace GALRALIX.Autodetect {
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DeviceInfo {
        public string PortName;
        public string PortPath;
        public string PluginName;
        public string Description;
    }
}
