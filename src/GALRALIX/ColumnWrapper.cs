using Elegant.Grid;


namespace GALRALIX
{
	/// <summary>
	/// Класс, представляющий собой колекцию колонок элементов вывода.
	/// В коллекции присутствуют ссылки на класс, непосредственно рисующий
	/// колонки. Данный класс носит вспомогательный характер.
	/// </summary>
	public class ColumnWrapper
	{
        /// <summary>
        /// Ссылка на колонку.
        /// </summary>
        private Column column_;
        /// <summary>
        /// Ширина колонки.
        /// </summary>
        private int width_;
        /// <summary>
        /// Является ли колонка видимой.
        /// </summary>
        private bool visible_;		

		/// <summary>
		/// Конструктор.
		/// </summary>
		/// <param name="column">ссылка на класс, рисующий колонку (на данный момент Elegant.Grid.Column).</param>
		public ColumnWrapper(Column column)
		{
			column_	= column;
			// Width and visibility are copied from the column and changed only in this wrapper
			// until UpdateInnerColumn pushes them back.
			width_	= column.Width;
			visible_= column.Visible;
		}

		/// <summary>
		/// Ссылка на класс рисующий колонку.
		/// </summary>
		public Column InnerColumn
		{
			get
			{
				return column_;
			}
		}

		/// <summary>
		/// Ширина колонки.
		/// </summary>
		public int Width
		{
			get
			{
				return width_;
			}
			set
			{
				width_ = value;
			}
		}

		/// <summary>
		/// Является ли колонка видимой.
		/// </summary>
		public bool Visible
		{
			get
			{
				return visible_;
			}
			set
			{
				visible_ = value;
			}
		}

        /// <summary>
        /// Устанавливает значения колонки (ширину и видимость).
        /// </summary>
		public void UpdateInnerColumn()
		{
			// Edits to Width or Visible have no effect on the grid until this is called.
			column_.Width	= width_;
			column_.Visible = visible_;
		}

		/// <summary>
		/// Возвращает имя колонки.
		/// </summary>
		/// <returns></returns>
		public override string ToString()
		{
			return column_.HeaderText;
		}
	}
}
