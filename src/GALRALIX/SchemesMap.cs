/*
 * Maps a string type key to a FilesCollection; the indexer returns null for an absent key instead
 * of throwing.
 */
using System;
using System.Collections;

namespace GALRALIX
{	
	internal class SchemesMap : DictionaryBase
	{				

		internal SchemesMap() { }

		
		internal FilesCollection this[string Type]
		{
			get 
			{
				if (Dictionary.Contains(Type))
					return Dictionary[Type] as FilesCollection;
				else return null;
			}
			// Setting overwrites any existing entry for the same key.
			set { Dictionary[Type] = value; }				
		}


		internal string[] Keys
		{
			get
			{
				// The keys are copied into a new array, so changing the array does not change the
				// map.
				string[] res = new string[Dictionary.Keys.Count];
				int pos = 0;
                foreach (object k in Dictionary.Keys)                
					res[pos++] = k as string;
				return res;
			}
		}


		internal bool Contains(string Type)
		{
			return Dictionary.Contains(Type);
		}
	}
}
