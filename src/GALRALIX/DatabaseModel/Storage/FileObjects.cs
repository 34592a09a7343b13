using System;
using System.Collections;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Storage.Ole2.Windows;

namespace GALRALIX.DatabaseModel.Storage
{
	/// <summary>
	/// List of FileObject entries, unique by FileName. Add silently ignores a name that is already
	/// present.
	/// </summary>
	public class FileObjects:System.Collections.CollectionBase 
	{

		public void Add( FileObject fo )
		{
			if(!Find( fo.FileName ))
			{
				List.Add( fo );
			}
		}

		public void Remove( int index )
		{
			// Check to see if there is a fileControllist at the supplied index.
			if ( index < Count && index >= 0)
			{
				List.RemoveAt( index );
			}

		}

		[System.Runtime.CompilerServices.IndexerName("At")]
		public FileObject this[ int index ]
		{
			get { return (FileObject)List[index]; }
		}

		public FileObject Item( int index )
		{
			// The appropriate item is retrieved from the List object and
			// explicitly cast to the FileObject type, then returned to the 
			// caller.
			return (FileObject)List[index];
		}

		public FileObject Item( string name )
		{
			// The appropriate item is retrieved from the List object and
			// explicitly cast to the FileObject type, then returned to the 
			// caller.
			foreach ( FileObject fo in List )
			{
				if ( fo.FileName == name )
				{
					return fo;
				}
			}
			return null;
		}

		/// <summary>
		/// Compares base names, meaning the text before the first dot. For example, "data.1.bin"
		/// has the base name "data". A name starting with a dot is compared whole.
		/// </summary>
		public StringCollection GetFileNames(string name)
		{
			StringCollection ret = new StringCollection();
			string tmp = null;

			foreach ( FileObject fo in List )
			{
				tmp=fo.FileName;
				if (tmp.IndexOf(".")>0)
					tmp=tmp.Substring(0,tmp.IndexOf("."));
				if ( tmp == name )
				{
					ret.Add( fo.FileName );
				}
			}
			return ret;
		}

		public bool FindByName( string name )
		{
			string tmp=null;
			foreach ( FileObject fo in List )
			{
				tmp=fo.FileName;
				if (tmp.IndexOf(".")>0)
					tmp=tmp.Substring(0,tmp.IndexOf("."));

				if ( tmp == name )
				{
					return true;
				}
			}
			return false;
		}

		public bool Find( string name )
		{
			foreach ( FileObject fo in List )
			{
				if ( fo.FileName == name )
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// The scan keeps the last match. Since Add keeps names unique, there is at most one match.
		/// </summary>
		public void Remove( string name )
		{
			// attempt to find the FileobjectControl named with the supplied 
			// name.
			FileObject item = null;

			foreach ( FileObject fo in List )
			{
				if ( fo.FileName == name )
				{
					item = fo;
				}
			}

			// If an item with the supplied name was found, it is removed.
			if ( item != null )
			{
				List.Remove( item );
			}
		}
	}
}
