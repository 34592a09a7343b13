/*
 * Declares the GUI layer's own dialog result and message box button enumerations.
 */
namespace GALRALIX.GUI.CommonTypes {
    public enum DialogResult {
        OK = 0,
        Cancel = 1,
        Yes = 2,
        No = 3,
    }

    public enum MessageBoxButtons {
        YesNoCancel = 0,
        YesNo = 1,
        OK = 2,
    }
}
