using Model.Data;

using GlacialComponents.Controls.GlacialTreeList;


namespace GALRALIX
{
	/// <summary>
	/// Элемент дерева файлов, применяемый для отображения результатов поиска.
	/// </summary>
	public class SearchTreeListNode : GTLTreeNode
	{
        /// <summary>
        /// Ссылка на модельныый объект (cell, binary, schema).
        /// </summary>
        private TreeItem node;		

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="node">Ссылка на модельный объект.</param>
		public SearchTreeListNode(TreeItem node) : base(new GTLSubItem[] {
			new GTLSubItem(node.GetPath().FullBaseName),
			new GTLSubItem(),
			new GTLSubItem(),
            new GTLSubItem()
		})
		{
			// The item's icon value is used directly as the image list index for both states.
			ImageIndex = (int)node.Icon;
			SelectedImageIndex = (int)node.Icon;
			this.node = node;
		}

		/// <summary>
		/// Модельный объект (cell, binary, schema)
		/// </summary>
		public TreeItem Node
		{
			get
			{
				return node;
			}
		}
	}
}
