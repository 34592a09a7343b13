/*
 * Declares event callback signatures: parameterless notifications, a grid focus change with column
 * and row, a search text message, and handlers taking a tree item, table or properties.
 */
namespace GALRALIX {
    public delegate void CheckChangedDelegate();

    public delegate void GridCellFocusCengedDelegate(int col, int row);

    public delegate void GuiEventHandler();

    public delegate void MessageEventHandler(string searchText);

    public delegate void RowCheckChangedDelegate(Model.Data.TreeItem node);

    public delegate void SettingsChangedEventHandler();

    public delegate void ShowPropertiesHandler(Model.Data.Table val);

    public delegate void ShowPropertiesHandlerAdditional(Model.Data.Properties val);
}
