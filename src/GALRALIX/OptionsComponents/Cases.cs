using System.Runtime.CompilerServices;

namespace GALRALIX.OptionsComponents
{
	/// <summary>
	/// Путь к делам
	/// </summary>
	public class Cases
	{
		/// <summary>
		/// Handlers are stored here instead of in a field-like event so that add and remove can be
		/// synchronized. This stays null until the first subscriber.
		/// </summary>
		private Options.ChangedEvent el = null; 
		private string _path = Options.DefaultCasesPath;
		internal Cases() { }
		/// <summary>
		/// Создает и "перетягивает" параметры из <see cref="OptionsComponents.Cases"/> в другой <see cref="OptionsComponents.Cases"/>. "Перетягивает" - создает новый экземпляр и заполняет его данными из существующего объекта.
		/// </summary>
		/// <param name="cases">Экземпляр <see cref="OptionsComponents.Cases"/>.</param>
		internal Cases(Cases cases) { _path = cases._path; }

		/// <summary>
		/// Путь к делам
		/// </summary>
		public string Path
		{
			get { return _path; }
			set
			{
				this._path = value;
				// Changed is raised on every set, even when the new value equals the old one.
				Refresh();
			}
		}
		/// <summary>
		/// Событие, сигнализирующее об изменении настроек.
		/// </summary>
		public event Options.ChangedEvent Changed
		{
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			add { el += value; }
			[MethodImplAttribute(MethodImplOptions.Synchronized)]
			remove { el -= value; }
		}
		/// <summary>
		/// Handlers run on the caller's thread without the lock. If one throws, the handlers after
		/// it do not run.
		/// </summary>
		internal void Refresh() { if (el != null) el(); }
	}
}
