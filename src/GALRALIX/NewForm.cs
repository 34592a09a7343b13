/*
 * Scheme holds a set of export options: a name, a description, a file, node types to save as
 * binary, and three flags. All of them are set in the constructor and exposed through get-only
 * properties. FilesCollection is a CollectionBase list meant to hold Scheme objects. It can be
 * filled from any enumerable, and its indexer returns the items as Scheme.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using Model;
using Model.Data;
using Model.Data.Storage;
using Reports;
using Utils;
using GALRALIX.WizardAcquisition;

namespace GALRALIX
{
	public class Scheme
	{
		private FileInfo _file;
		private string _name = "";
		private string _description = "";
		private string[] _saveBinaryNodeTypes;
		private bool _showUnparsed;
		private bool _withoutAttachments;
		private bool includeEmptyTables_;

		/// <summary>
		/// The array argument is stored as given, so SaveBinaryNodeTypes returns that same array.
		/// </summary>
		public Scheme(string name, string descr, FileInfo file, string[] saveBinaryNodeTypes,
			bool showUnparsed, bool withoutAttachments, bool includeEmptyTables)
		{
			_description = descr;
			_name = name;
			_file = file;
			_saveBinaryNodeTypes = saveBinaryNodeTypes;
			_showUnparsed = showUnparsed;
			_withoutAttachments = withoutAttachments;
			includeEmptyTables_ = includeEmptyTables;
		}

		public string Name
		{
			get { return _name; }
		}

		public string Description
		{
			get { return _description; }
		}

		public FileInfo File
		{
			get { return _file; }
		}

		public string[] SaveBinaryNodeTypes
		{
			get { return _saveBinaryNodeTypes; }
		}

		public bool ShowUnparsed
		{
			get { return _showUnparsed; }
		}

		public bool WithoutAttachments
		{
			get { return _withoutAttachments; }
		}

		public bool IncludeEmptyTables
		{
			get { return includeEmptyTables_; }
		}
	}

	internal class FilesCollection : CollectionBase
	{
		internal FilesCollection()
		{
		}

		/// <summary>
		/// Items are added in enumeration order with no type check, so objects that are not Scheme
		/// are accepted.
		/// </summary>
		internal FilesCollection(System.Collections.IEnumerable values)
		{
			System.Collections.IEnumerator e = values.GetEnumerator();

			try
			{
				while(e.MoveNext())
					List.Add(e.Current);
			}
			finally
			{
				// This runs in finally, so a disposable enumerator is released even when MoveNext
				// or Add throws.
				System.IDisposable disposable = e as System.IDisposable;
				if(disposable != null)
					disposable.Dispose();
			}
		}

		internal Scheme this[int index]
		{
			// Because of the as cast, an item that is not a Scheme comes back as null instead of
			// throwing.
			get { return List[index] as Scheme; }
		}

		internal void CopyTo(Scheme[] files, int index)
		{
			List.CopyTo(files, index);
		}

		internal bool Contains(Scheme file)
		{
			return List.Contains(file);
		}
	}
}
