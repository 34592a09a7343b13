/*
 * Declares the application's enumerations with explicit values starting at zero; TypeData and
 * Views have the same three members with the same values, so an integer cast between them keeps
 * Text, Hex and Grid aligned.
 */
namespace GALRALIX {
    public enum BurnVerificationLevel {
        None = 0,
        Quick = 1,
        Full = 2,
    }

    public enum CreatingDBEnum {
        Yes = 0,
        No = 1,
        Cancel = 2,
    }

    public enum RotatePosition {
        None = 0,
        Right = 1,
        Left = 2,
        UpperDown = 3,
    }

    public enum TypeData {
        Text = 0,
        Hex = 1,
        Grid = 2,
    }

    public enum TypeOpenFile {
        New = 0,
        Recent = 1,
    }

    public enum Views {
        Text = 0,
        Hex = 1,
        Grid = 2,
    }
}
