using System;
using System.Collections.Generic;
using Model.Data;
using Model.Data.Storage.Firebird;

namespace Model.Services.Firebird
{
	/// <summary>
	/// Keeps the digital signs of tables in the case database and checks them.
	/// </summary>
	public class HashManager : Model.Services.HashManager
	{
		private StorageModel model_ = null;

		public void SetModel(StorageModel model)
		{
			model_ = model;
		}

		public override void SetDigitalSignGrid(int tableID, string digitalSign)
		{
			FirebirdCaseWrapper.SetDigitalSign(model_, tableID, digitalSign);
		}

		/// <summary>
		/// True when every kept sign matches the sign of its table's current data (and the table
		/// still exists).
		/// </summary>
		public override bool ValidateDatabase()
		{
			Model.Algorithms.SearchItemByIdAlgorithm search = new Model.Algorithms.SearchItemByIdAlgorithm();
			foreach (KeyValuePair<int, string> sign in FirebirdCaseWrapper.LoadDigitalSigns(model_))
			{
				Table table = search.Search(model_.Root, sign.Key) as Table;
				if (table == null || ComputeDigitalSign(table) != sign.Value)
				{
					return false;
				}
			}
			return true;
		}
	}
}
