/*
 * Tree view node that carries a model tree item and is labelled with that item's full base name.
 */
using System.Windows.Forms;

using Model.Data;
using Model.Data.Utils;

namespace GALRALIX
{
    /// <summary>
    /// Элемент дерева бинарных данных для формы просмотра изображений
    /// </summary>
    public class ImageGellaryTreeNode : TreeNode
    {
        private TreeItem node_;

        /// <summary>
        /// A null item throws when the base constructor reads its path; both image indexes are 0.
        /// </summary>
        public ImageGellaryTreeNode(TreeItem node)
            : base(node.GetPath().FullBaseName, 0, 0)
        {
            Node = node;
        }

        public TreeItem Node
        {
            get
            {
                return node_;
            }
            set
            {
                node_ = value;
            }
        }
    }
}
