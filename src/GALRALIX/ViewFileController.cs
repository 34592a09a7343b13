/*
 * Relays requests to view a file to subscribers, either as a tree node or as a value with a sorter
 * category; each OnViewFile overload raises its own event and does nothing when no handler is
 * attached.
 */
using Model.Data;

namespace GALRALIX
{
    public class ViewFileController
    {
        public delegate void ViewFileAsNodeEventHandler(TreeItem node);
        public delegate void ViewFileAsValueEventHandler(TreeItem value, Model.Data.Sorter.CategoryType type);
        public event ViewFileAsNodeEventHandler ViewFileAsNode;
        public event ViewFileAsValueEventHandler ViewFileAsValue;

        public void OnViewFile(TreeItem node)
        {
            if (this.ViewFileAsNode != null)
            {
                this.ViewFileAsNode(node);
            }
        }

        public void OnViewFile(TreeItem value, Model.Data.Sorter.CategoryType type)
        {
            if (this.ViewFileAsValue != null) {
                this.ViewFileAsValue(value, type);
            }
        }
    }
}
