using System;
using System.Collections.Generic;

namespace Model.Data.Storage
{
	/// <summary>
	/// Pool of open storage models; the model at index 0 is the active one.
	/// </summary>
	public abstract class ModelPool
	{
		/// <summary>
		/// Kinds of model callers ask for. Old is the old (OLE2) case format, and BinaryFile (the
		/// old case file the converter reads) is the same kind; every other kind is served by the
		/// main case storage.
		/// </summary>
		public enum ModelTypes
		{
			Old = 0,
			Firebird = 1,
			Firebirad = Firebird,
			SQLite = 2,
			Database = 3,
			CaseStructure = 4,
			BinaryFile = Old,
			Cab = 6,
			MssqlSide = 7,
			Temporary = 8,
		}

		public delegate void ModelSwitchedEventHandler(IStorageModel model);

		protected List<IStorageModel> list_ = new List<IStorageModel>();

		/// <summary>
		/// The models in the pool, the active one first.
		/// </summary>
		public List<IStorageModel> Items
		{
			get { return list_; }
		}

		public abstract IStorageModel New(ModelTypes type);
		public abstract bool Open(ref IStorageModel model, string path);
		public abstract void Remove(IStorageModel model);
	}
}
