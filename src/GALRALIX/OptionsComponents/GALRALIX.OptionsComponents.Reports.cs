namespace GALRALIX.OptionsComponents
{
    /// <summary>
    /// Отчеты
    /// </summary>
    public class Reports
    {
        /// <summary>
        /// Последние изменения в каталоге
        /// </summary>
        public event Options.ChangedEvent Changed;

        /// <summary>
        /// Путь к схемам результатов
        /// </summary>
        private string	path_	= Options.DefaultReportsPath;

        /// <summary>
        /// Основной конструктор класса Reports
        /// </summary>
        internal Reports() {
        }

        /// <summary>
        /// Конструктор класса Reports с использованием другого экземпляра данного класса
        /// </summary>
        /// <param name="reports">Экземпляр класса Reports</param>
        internal Reports(Reports reports) {
            path_ = reports.path_;
        }

        /// <summary>
        /// Путь к схемам результатов
        /// </summary>
        public string Path
        {
            get { return path_; }
            // Every assignment raises Changed, even when the path stays the same.
            set { path_ = value; Refresh(); }
        }

        /// <summary>
        /// Обновление информации каталога
        /// </summary>
        internal void Refresh() {
            // The Changed check avoids a null delegate call when no handler is attached.
            if (Changed != null) {
                Changed();
            }
        }
    }
}
