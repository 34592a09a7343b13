using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using OpenMcdf;
using GALRALIX.DatabaseModel.Storage.Ole2.Linux.Import.Marshallable;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux.Import
{
	/// <summary>
	/// Compound-file calls behind the Linux storage, carried out by OpenMcdf. Storages and streams
	/// are passed around as handles; each handle keeps its OpenMcdf object alive until Close.
	/// A sub-storage handle keeps its root and path and is opened afresh for every call: an
	/// OpenMcdf storage object held while its siblings change would write back stale directory
	/// links and drop those siblings.
	/// </summary>
	public static class Storage
	{
		private const int STGTY_STORAGE = 1;
		private const int STGTY_STREAM = 2;

		private class SubStorage
		{
			public RootStorage Root;
			public string[] Path;

			public SubStorage(RootStorage root, string[] path)
			{
				Root = root;
				Path = path;
			}

			public OpenMcdf.Storage Open()
			{
				OpenMcdf.Storage storage = Root;
				foreach (string name in Path)
					storage = storage.OpenStorage(name);
				return storage;
			}
		}

		private static SubStorage AsSubStorage(IntPtr handle)
		{
			object target = Target(handle);
			RootStorage root = target as RootStorage;
			if (root != null)
				return new SubStorage(root, new string[0]);
			return (SubStorage)target;
		}

		private static IntPtr ChildHandle(IntPtr storage, string name)
		{
			SubStorage parent = AsSubStorage(storage);
			string[] path = new string[parent.Path.Length + 1];
			Array.Copy(parent.Path, path, parent.Path.Length);
			path[parent.Path.Length] = name;
			return ToHandle(new SubStorage(parent.Root, path));
		}

		private static object Target(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				throw new ObjectDisposedException("Storage");
			return GCHandle.FromIntPtr(handle).Target;
		}

		private static IntPtr ToHandle(object target)
		{
			return GCHandle.ToIntPtr(GCHandle.Alloc(target));
		}

		private static OpenMcdf.Storage AsStorage(IntPtr handle)
		{
			return AsSubStorage(handle).Open();
		}

		/// <summary>
		/// Creates the compound file at path, replacing an existing file.
		/// </summary>
		public static IntPtr Create(string path)
		{
			return ToHandle(RootStorage.Create(path));
		}

		/// <summary>
		/// Opens the compound file at path for reading and writing, or for reading only when the
		/// file cannot be written.
		/// </summary>
		public static IntPtr Open(string path)
		{
			if ((File.GetAttributes(path) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
				return ToHandle(RootStorage.OpenRead(path));
			return ToHandle(RootStorage.Open(path, FileMode.Open, FileAccess.ReadWrite));
		}

		public static IntPtr OpenStream(IntPtr storage, string name, uint grfMode)
		{
			return ToHandle(AsStorage(storage).OpenStream(name));
		}

		/// <summary>
		/// An existing element of the same name is replaced, as STGM_CREATE does.
		/// </summary>
		public static IntPtr CreateStream(IntPtr storage, string name, uint grfMode)
		{
			OpenMcdf.Storage parent = AsStorage(storage);
			if (parent.ContainsEntry(name))
				parent.Delete(name);
			return ToHandle(parent.CreateStream(name));
		}

		public static IntPtr OpenStorage(IntPtr storage, string name, uint grfMode)
		{
			AsStorage(storage).OpenStorage(name);
			return ChildHandle(storage, name);
		}

		public static IntPtr CreateStorage(IntPtr storage, string name, uint grfMode)
		{
			OpenMcdf.Storage parent = AsStorage(storage);
			if (parent.ContainsEntry(name))
				parent.Delete(name);
			parent.CreateStorage(name);
			return ChildHandle(storage, name);
		}

		public static void DestroyElement(IntPtr storage, string name)
		{
			AsStorage(storage).Delete(name);
		}

		public static Stat[] EnumElements(IntPtr storage)
		{
			List<Stat> stats = new List<Stat>();
			foreach (EntryInfo entry in AsStorage(storage).EnumerateEntries())
			{
				int type = entry.Type == EntryType.Storage ? STGTY_STORAGE : STGTY_STREAM;
				stats.Add(new Stat(entry.Name, type, entry.Length));
			}
			return stats.ToArray();
		}

		public static Stat Stat(IntPtr storage)
		{
			EntryInfo entry = AsStorage(storage).EntryInfo;
			return new Stat(entry.Name, STGTY_STORAGE, entry.Length);
		}

		public static System.IO.Stream GetStream(IntPtr stream)
		{
			return (System.IO.Stream)Target(stream);
		}

		/// <summary>
		/// Releases the handle. A root storage or a stream is disposed, which writes its changes to
		/// the file; a sub-storage lives on in its root.
		/// </summary>
		public static void Close(IntPtr handle)
		{
			if (handle == IntPtr.Zero)
				return;
			GCHandle gch = GCHandle.FromIntPtr(handle);
			IDisposable disposable = gch.Target as IDisposable;
			gch.Free();
			if (disposable != null)
				disposable.Dispose();
		}
	}
}
