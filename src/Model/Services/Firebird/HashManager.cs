using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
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
		/// still exists) and every binary's recorded MD5 matches its stored bytes.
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
			return BinariesMatch(model_.Root);
		}

		private static bool BinariesMatch(TreeItem item)
		{
			if (item is Binary)
			{
				Hashes hashes = (item as Binary).Hashes;
				using (Stream stream = (item as Binary).ToStream())
				using (MD5 md5 = MD5.Create())
				{
					return hashes == null || hashes.IsEmpty || hashes.MD5 == Hashes.BytesToString(md5.ComputeHash(stream));
				}
			}
			if (item is Table)
			{
				return true;
			}
			foreach (AbstractItemModel child in item)
			{
				if (!BinariesMatch(child as TreeItem))
				{
					return false;
				}
			}
			return true;
		}
	}
}
