/*
 * Converts a legacy backup file held in structured (OLE2 compound) storage into the current
 * database format. ConvertFile creates the new data, .ldo extension and .viw view storages beside
 * the data file, writes the current view settings as XML, and opens the backup. LoadAndConvert
 * then reads the MainData header and entity table, switches to decryption when the plain header
 * tag does not start with "PD", and passes each entity's bytes to AddData. AddData builds a node
 * tree under one device node, with a layout chosen by the header tag and folder nodes cached in
 * fields. Progress events fire at start, once with the entity count, once per entity, and at
 * finish, and Rollback undoes a conversion using the paths ConvertFile stored.
 */
using System;
using Foundation.Diagnostics;
using GALRALIX.DatabaseModel;
using GALRALIX.DatabaseModel.Storage;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Disk;
using System.IO;
using Utils;

namespace GALRALIX.DatabaseModel.Convertors
{
	/// <summary>
	/// Keeps the state of one conversion in fields; Rollback uses the data file name, backup name
	/// and storage wrapper left by the last ConvertFile call on the same instance.
	/// </summary>
	public class PDAConvertor
	{
		//
		// Member variables.
		//

		private const uint STGM_READWRITE_SHARE_EXCLUSIVE = 0x12;

		/// <summary>
		/// Folder nodes created lazily by AddData and reused across entities, so each folder
		/// appears once under the device; LoadAndConvert clears them before each run.
		/// </summary>
		private Node device;
		private Node memoryNode;
		private Node databasesNode;
		private Node card0Node;
		private Node filesNode;
		private Node RAMLocationNode;
		private Node ROMLocationNode;

		/// <summary>
		/// Entity descriptors read from MainData right after the header, one per header count and
		/// in stream order.
		/// </summary>
		private LoadedEntity[] entities;

		private OldFileHeader oldFileHeader = new OldFileHeader();

		/// <summary>
		/// MainData holds the header and entity table; Small holds entity data that is read whole
		/// into small.
		/// </summary>
		private FileObject mainData;
		private FileObject smallData;

		protected IStorage storage;
		public IWrapper iStorageWrapper;
		/// <summary>
		/// Backup path opened by ConvertFile; Rollback moves this file to dataFile.
		/// </summary>
		private string currentFileName = String.Empty;
		/// <summary>
		/// Full path of the new data file, built from the input path with the service's extension;
		/// Rollback deletes it before moving the backup there.
		/// </summary>
		private string dataFile = String.Empty;
		/// <summary>
		/// Whole content of the Small stream, decrypted when crypted is set; in encrypted files,
		/// entities stored in Small are sliced from it.
		/// </summary>
		private byte[] small;
		/// <summary>
		/// Set by LoadAndConvert when the unencrypted header tag does not start with PD; decides
		/// whether MainData, Small and entity data are decrypted.
		/// </summary>
		private bool crypted = false;

		protected string workPath = String.Empty;

		public PDAConvertor()
		{
		}

		public event CountDelegate GetEntityCount;
		public event CountNameDelegate GetNextEntity;
		public event SimpleDelegate StartProcess;
		public event SimpleDelegate FinishProcess;

		/// <summary>
		/// All output files share the data file's folder and base name: for dataFile
		/// C:\cases\dev.old and a service extension .db, the files are C:\cases\dev.db, dev.ldo and
		/// dev.viw.
		/// </summary>
		public void ConvertFile(string dataFile, string backupFile)
		{
			Tracer.Indent();
			Tracer.WriteLine("ConvertFile", this.ToString());

			string fileName = Path.GetFileNameWithoutExtension(dataFile);
			string dir = Path.GetDirectoryName(dataFile);
			string dataExt = Model.ServiceToExt(Common.Service);
			// A bare file name gives no directory prefix, so the files land in the current
			// directory; otherwise a trailing separator is added.
			dir = (dir == null) || (dir == String.Empty) ? "" : dir + Path.DirectorySeparatorChar;

			IWrapper iWrapper = Factory.Instance.CreateWrapper();
			this.dataFile = dir + fileName + dataExt;
			iWrapper.CreateStorage(this.dataFile);
			// The new data storage becomes the root wrapper before conversion, so the nodes
			// AddData creates go into it.
			Common.Data.Root.Wrapper = iWrapper;

			string extFileName = dir + fileName + ".ldo";
			Common.Data.Root.ExtStorage.Create(extFileName);

			string viewFileName = dir + fileName + ".viw";
			IWrapper iViewWrapper = Factory.Instance.CreateWrapper();
			iViewWrapper.CreateStorage(viewFileName);
			Common.Model.ViewStorage = iViewWrapper;

			// Starts as Stream.Null so the finally block can close it even if GetWriteStream
			// throws.
			Stream viewStream = Stream.Null;

			try
			{
				viewStream = Common.Model.ViewStorage.GetWriteStream("view");
				// Settings are refreshed before serialization so the written XML reflects the
				// current view.
				Common.View.UpdateSettings();

				System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(View));
				x.Serialize(viewStream, Common.View);
			}
			finally
			{
				viewStream.Close();
			}

			// The backup is opened as a separate storage; LoadAndConvert reads from it and closes
			// it at the end.
			iStorageWrapper = Factory.Instance.CreateWrapper();

			iStorageWrapper.OpenStorage(backupFile);
			storage = iStorageWrapper.Storage;

			currentFileName = backupFile;

			// fileName, without directory or extension, is the device node title when the header
			// tag is not recognized.
			LoadAndConvert(fileName);

			Tracer.Unindent();
		}

		/// <summary>
		/// Closes the view and data storages, deletes the new data and view files, closes any open
		/// backup streams and the backup storage, then moves the backup file to the data file's
		/// path.
		/// </summary>
		public void Rollback()
		{
			string fileName = Path.GetFileNameWithoutExtension(dataFile);
			string dir = Path.GetDirectoryName(dataFile);
			string viewFileName = dir + Path.DirectorySeparatorChar + fileName + ".viw";

			if( Common.Model.ViewStorage != null )
			{
				Common.Model.ViewStorage.CloseStorage();
			}

			if( Common.Data.Root.Wrapper != null )
			{
				Common.Data.Root.Wrapper.CloseStorage();
			}

			if( File.Exists(dataFile) )
			{
				File.Delete(dataFile);
			}

			if( File.Exists(viewFileName) )
			{
				File.Delete(viewFileName);
			}

			// Backup streams are closed before their storage, and the storage before the move,
			// because an open handle would block File.Move on Windows.
			if( (iStorageWrapper != null) && (iStorageWrapper.Storage != null) )
			{
				if( iStorageWrapper.FileObjectsCollection != null)
				{
					foreach( FileObject fileObject in iStorageWrapper.FileObjectsCollection )
					{
						if( fileObject.FileStream != null )
						{
							fileObject.FileStream.Close();
						}
					}
				}
				iStorageWrapper.CloseStorage();
			}
			File.Move(currentFileName, dataFile);
		}

		private long Convert4bToInt32(Byte b0, byte b1, byte b2, byte b3)
		{
			return (long)b0 << 24 | (long)b1 << 16 | (long)b2 << 8 | b3;
		}

		private bool IsEqualBytes(byte[] bData, int startPosition, byte[] template)
		{
			if( bData == null )
			{
				return false;
			}

			if( template == null )
			{
				return true;
			}

			if( (bData.Length - startPosition) < template.Length )
			{
				return false;
			}

			for(int i=0; i<template.Length; i++)
			{
				if( bData[i + startPosition] != template[i] )
				{
					return false;
				}
			}
			return true;
		}

		//
		// Events.
		//

		public delegate void CountDelegate(int count);
		/// <summary>
		/// Progress event signatures: the entity count, then a zero-based index with the entity's
		/// Path plus Name, and start or finish with no data.
		/// </summary>
		public delegate void CountNameDelegate(int count, String name);
		public delegate void SimpleDelegate();

		//
		// Raising events.
		//

		protected void OnGotEntityCount(int count)
		{
			// Raised once per conversion with the header count, before any entity data is loaded,
			// so listeners can size their progress.
			Tracer.Indent();
			Tracer.WriteLine("OnGotEntityCount " + count, this.ToString());
			if (GetEntityCount != null)
			{
				GetEntityCount(count);
			}
			Tracer.Unindent();
		}

		protected void OnGotNextEntity(int count, String name)
		{
			if (GetNextEntity != null)
			{
				GetNextEntity(count, name);
			}
		}

		protected void OnStartProcess()
		{
			if (StartProcess != null)
			{
				StartProcess();
			}
		}

		protected void OnFinishProcess()
		{
			if (FinishProcess != null)
			{
				FinishProcess();
			}
		}

		/// <summary>
		/// Writes two uppercase hex digits per byte, padding with a leading zero: bytes {0x0A,
		/// 0xFF} give "0AFF". An empty array gives an empty string.
		/// </summary>
		public string ConvertHashBytesToString(byte[] hash)
		{
			string hashStr = string.Empty, hashByte = string.Empty;

			for(int i = 0; i < hash.Length; i++)
			{
				hashByte = Convert.ToString(hash[i], 16);
				if( hashByte.Length == 1 )
				{
					hashByte = "0" + hashByte;
				}
				hashStr += hashByte;
			}

			hashStr = hashStr.ToUpper();
			return hashStr;
		}

		/// <summary>
		/// Walks a backslash-separated path from root, reusing a child whose Title matches each
		/// segment and creating a folder node otherwise. Empty segments from leading, trailing or
		/// doubled backslashes are skipped, so "\Windows\Start Menu\" returns the Start Menu node
		/// and an empty path returns root itself.
		/// </summary>
		private Node CreateFolder(String path, Node root)
		{
			Node node = root, tempNode = null;
			String[] dirs = path.Split('\\');

			for (int i = 0; i < dirs.Length; i++)
			{
				if (dirs[i] == "")
				{
					continue;
				}

				NodesCollection nodes = Common.Data.GetNodes(node);
				tempNode = null;

				foreach (Node n in nodes)
				{
					// The match is case-sensitive and takes the first matching child.
					if (n.Title == dirs[i])
					{
						tempNode = n;
						break;
					}
				}

				if (tempNode == null)
				{
					tempNode = Common.Data.AddNode(dirs[i], node, NodeTypeEnum.Folder, true);
					Common.Data.SetTypes(tempNode);
				}

				node = tempNode;
			}

			return node;
		}

		/// <summary>
		/// Adds the standard property set to an entity node. A Location of "card" in any case is
		/// shown as External Card, and DateTime values with zero ticks are shown as N/A.
		/// </summary>
		private void AddAllProperties(Node node, DeviceEntity entity)
		{
			Common.Data.AddProperty("Size", node, entity.Size);
			Common.Data.AddProperty("Record Count", node, entity.RecordCount);

			if (entity.Location.ToLower() != "card")
			{
				Common.Data.AddProperty("Location", node, entity.Location);
			}
			else
				Common.Data.AddProperty("Location", node, "External Card");

			DateTime date = new DateTime(0);

			if (entity.Created != date)
			{
				Common.Data.AddProperty("Create Time", node, entity.Created);
			}
			else
				Common.Data.AddProperty("Create Time", node, "N/A");

			if (entity.Modified != date)
			{
				Common.Data.AddProperty("Modified Time", node, entity.Modified);
			}
			else
				Common.Data.AddProperty("Modified Time", node, "N/A");

			if (entity.Backup != date)
			{
				Common.Data.AddProperty("Backup Time", node, entity.Backup);
			}
			else
				Common.Data.AddProperty("Backup Time", node, "N/A");

			Common.Data.AddProperty("Version", node, entity.Version);

			string hash = ConvertHashBytesToString(entity.Hash);
			// An all-zero hash is replaced with the fixed lowercase constant below; every other
			// hash is stored as uppercase hex.
			if (hash.Equals("00000000000000000000000000000000"))
			{
				hash = "d41d8cd98f00b204e9800998ecf8427e";
			}

			Common.Data.AddProperty(global::Model.Data.Hashes.nameMD5, node, hash);
		}

		/// <summary>
		/// Places one entity under the device node using the layout for oldFileHeader.head. Each
		/// leaf is a locked node whose DataEntity is a binary Value over bData, and its properties
		/// are saved before SetTypes. It relies on device having been set by LoadAndConvert.
		/// </summary>
		public void AddData(DeviceEntity entity, byte[] bData)
		{
			Tracer.Indent();
			Tracer.WriteLine("AddData " + entity.Name, this.ToString());

			Node dataNode = null;
			Value value = null;

			switch (oldFileHeader.head)
			{
				case "PDAB":

					if (entity.Name == "Memory")
					{
						memoryNode = Common.Data.AddNode("Memory Image", device, NodeTypeEnum.Locked, false);
						dataNode = memoryNode;
					}
					else
					{
						if (databasesNode == null)
						{
							databasesNode = Common.Data.AddNode("Databases", device, NodeTypeEnum.Folder, true);
							Common.Data.SetTypes(databasesNode);
						}

						dataNode = Common.Data.AddNode(entity.Name, databasesNode, NodeTypeEnum.Locked, false);
						// PDAB nodes get only record count, size and hash, not the full set from
						// AddAllProperties.
						Common.Data.AddProperty("Record Count", dataNode, entity.RecordCount);
					}

					value = new Value(bData, DataType.Binary, dataNode);
					dataNode.DataEntity = value;

					Common.Data.AddProperty("Size", dataNode, entity.Size);
					Common.Data.AddProperty(global::Model.Data.Hashes.nameMD5, dataNode, ConvertHashBytesToString(entity.Hash));

					Common.Data.SaveProperty(dataNode);
					Common.Data.SetTypes(dataNode);
					break;

				case "PDAW":

					// PDAW splits entities by Location: Database entries go under Databases, and
					// everything else goes under Files by its Path.
					if (entity.Location == "Database")
					{
						if (databasesNode == null)
						{
							databasesNode = Common.Data.AddNode("Databases", device, NodeTypeEnum.Folder, true);
							Common.Data.SetTypes(databasesNode);
						}

						dataNode = Common.Data.AddNode(entity.Name, databasesNode, NodeTypeEnum.Locked, false);
					}
					else
					{
						if (filesNode == null)
						{
							filesNode = Common.Data.AddNode("Files", device, NodeTypeEnum.Folder, true);
							Common.Data.SetTypes(filesNode);
						}

						dataNode = CreateFolder(entity.Path, filesNode);
						dataNode = Common.Data.AddNode(entity.Name, dataNode, NodeTypeEnum.Locked, false);
					}

					value = new Value(bData, DataType.Binary, dataNode);
					dataNode.DataEntity = value;
					AddAllProperties(dataNode, entity);

					Common.Data.SaveProperty(dataNode);
					Common.Data.SetTypes(dataNode);
					break;

				case "PDPD":
				case "PDAS":

					// The cast requires entity to be a LoadedEntity. Memory images are titled by
					// Location rather than Name, and the case ends early.
					if (((LoadedEntity)entity).identifier.ToLower() == "memoryimage")
					{
						if (memoryNode == null)
						{
							memoryNode = Common.Data.AddNode("Memory Images", device, NodeTypeEnum.Folder, true);
							Common.Data.SetTypes(memoryNode);
						}
						dataNode = Common.Data.AddNode(entity.Location, memoryNode, NodeTypeEnum.Locked, false);

						value = new Value(bData, DataType.Binary, dataNode);
						dataNode.DataEntity = value;
						AddAllProperties(dataNode, entity);

						Common.Data.SaveProperty(dataNode);
						Common.Data.SetTypes(dataNode);
						break;
					}
					// Size is overwritten with the number of bytes actually loaded, so the Size
					// property matches bData.
					entity.Size = bData.Length;

					if (databasesNode == null)
					{
						databasesNode = Common.Data.AddNode("Databases", device, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(databasesNode);
					}

					if (card0Node == null)
					{
						card0Node = Common.Data.AddNode("PalmCard", databasesNode, NodeTypeEnum.Folder, true);
						Common.Data.SetTypes(card0Node);
					}

					// Location is compared case-insensitively; anything other than ram or rom puts
					// the Path folders directly under Databases, not under PalmCard.
					if (entity.Location.ToLower() == "ram")
					{
						if (RAMLocationNode == null)
						{
							RAMLocationNode = Common.Data.AddNode("in RAM", card0Node, NodeTypeEnum.Folder, true);
							Common.Data.SetTypes(RAMLocationNode);
						}
						dataNode = CreateFolder(entity.Path, RAMLocationNode);
					}
					else if (entity.Location.ToLower() == "rom")
					{
						if (ROMLocationNode == null)
						{
							ROMLocationNode = Common.Data.AddNode("in ROM", card0Node, NodeTypeEnum.Folder, true);
							Common.Data.SetTypes(ROMLocationNode);
						}
						dataNode = CreateFolder(entity.Path, ROMLocationNode);
					}
					else
						dataNode = CreateFolder(entity.Path, databasesNode);

					dataNode = Common.Data.AddNode(entity.Name, dataNode, NodeTypeEnum.Locked, false);

					value = new Value(bData, DataType.Binary, dataNode);
					dataNode.DataEntity = value;
					AddAllProperties(dataNode, entity);

					Common.Data.SaveProperty(dataNode);
					Common.Data.SetTypes(dataNode);
					break;

				default:

					// Any other header tag lays entities out by Path under Files.
					entity.Size = bData.Length;

					if (filesNode == null)
					{
						filesNode = Common.Data.AddNode("Files", device, NodeTypeEnum.Folder, true);
					}

					dataNode = CreateFolder(entity.Path, filesNode);
					dataNode = Common.Data.AddNode(entity.Name, dataNode, NodeTypeEnum.Locked, false);

					value = new Value(bData, DataType.Binary, dataNode);
					dataNode.DataEntity = value;
					AddAllProperties(dataNode, entity);

					Common.Data.SaveProperty(dataNode);
					Common.Data.SetTypes(dataNode);
					break;
			}

			Tracer.Unindent();
		}

		/// <summary>
		/// Reads md whole and returns it through stream as a MemoryStream. When crypted, the bytes
		/// are decrypted into a pinned buffer of the same length, and only the first itemSize bytes
		/// that DecryptData reports are exposed.
		/// </summary>
		protected void LoadToStream(FileObject md, ref Stream stream, bool crypted)
		{
			byte[] bData = new byte[md.FileStream.Length];
			md.FileStream.Read(bData, 0, (int)md.FileStream.Length);

			if( crypted )
			{
				Cryptor.SetService(global::Model.Data.ServiceEnum.Key2k, "");

				byte[] outData = new byte[bData.Length];
				// Pinning keeps outData fixed while its native address is in use; the finally
				// block frees the pin even if decryption throws.
				System.Runtime.InteropServices.GCHandle pinnedData = System.Runtime.InteropServices.GCHandle.Alloc(outData, System.Runtime.InteropServices.GCHandleType.Pinned);
				int itemSize;
				try
				{
					itemSize = Cryptor.DecryptData(bData, pinnedData.AddrOfPinnedObject());
				}
				finally
				{
					pinnedData.Free();
				}

				stream = new MemoryStream(outData, 0, itemSize);
			}
			else
				stream = new MemoryStream(bData, 0, (int)md.FileStream.Length);
		}

		/// <summary>
		/// Finds MainData and Small, reads the header, detects encryption, reads the entity table,
		/// and creates the device node from the header tag. It then loads, decrypts if needed and
		/// adds each entity in table order, raising progress events, and closes the backup storage
		/// at the end.
		/// </summary>
		protected void LoadAndConvert(string deviceName)
		{
			// Cached folder nodes are cleared so a second conversion on the same instance builds a
			// fresh tree.
			databasesNode = null;
			memoryNode = null;
			filesNode = null;
			card0Node = null;
			RAMLocationNode = null;
			ROMLocationNode = null;

			Tracer.Indent();
			Tracer.WriteLine("LoadAndConvert " + deviceName, this.ToString());

			OnStartProcess();

			mainData = null;
			smallData = null;
			crypted = false;

			// Fills FileObjectsCollection with the storage's streams; the scan stops once both
			// named streams are found.
			iStorageWrapper.EnumIStorageObject();

			foreach (FileObject fileObject in iStorageWrapper.FileObjectsCollection)
			{
				if (fileObject.FileName == "MainData")
				{
					mainData = fileObject;
				}
				if (fileObject.FileName == "Small")
				{
					smallData = fileObject;
				}

				if ((mainData != null) && (smallData != null))
				{
					break;
				}
			}

			Stream stream = null;

			if( mainData != null )
			{
				mainData.FileStream = iStorageWrapper.Storage.OpenStream(mainData.FileName, STGM_READWRITE_SHARE_EXCLUSIVE);

				LoadToStream(mainData, ref stream, crypted);
				oldFileHeader.readFromStream(stream, false);
			}

			// A tag that does not start with PD is taken as encryption. The stream is reopened,
			// decrypted and the header read again, and crypted stays true for Small and entity
			// data.
			if (!oldFileHeader.head.StartsWith("PD") && (mainData.FileStream != null))
			{
				mainData.FileStream.Close();
				mainData.FileStream = iStorageWrapper.Storage.OpenStream(mainData.FileName, STGM_READWRITE_SHARE_EXCLUSIVE);

				crypted = true;

				LoadToStream(mainData, ref stream, crypted);
				oldFileHeader.readFromStream(stream, false);
			}

			// Only the storage handle is closed here; stream, the in-memory copy, stays positioned
			// after the header for the entity table.
			if( mainData.FileStream != null )
			{
				mainData.FileStream.Close();
				mainData.FileStream = null;
			}

			if( smallData != null )
			{
				small = null;

				smallData.FileStream = iStorageWrapper.Storage.OpenStream(smallData.FileName, STGM_READWRITE_SHARE_EXCLUSIVE);
				MyConvert.readByteStream(smallData, (uint)smallData.FileStream.Length, out small);
				smallData.FileStream.Close();
				smallData.FileStream = null;

				//
				// If the encrypted file.
				//

				if( crypted )
				{
					Cryptor.SetService(global::Model.Data.ServiceEnum.Key2k, "");

					byte[] outData = new byte[small.Length];
					System.Runtime.InteropServices.GCHandle pinnedData = System.Runtime.InteropServices.GCHandle.Alloc(outData, System.Runtime.InteropServices.GCHandleType.Pinned);
					int itemSize;
					try
					{
						itemSize = Cryptor.DecryptData(small, pinnedData.AddrOfPinnedObject());
					}
					finally
					{
						pinnedData.Free();
					}

					// Small is trimmed to the decrypted length, so the slice bounds below use that
					// length.
					small = new byte[itemSize];
					System.Array.Copy(outData, 0, small, 0, itemSize);
				}
			}

			OnGotEntityCount((int)oldFileHeader.count);

			// Rejects a count larger than the bytes remaining after the header, which bounds the
			// array allocation: count 1000 with 200 bytes left throws.
			if (oldFileHeader.count > stream.Length - stream.Position)
			{
				throw new InvalidDataException("Entity count exceeds the size of the MainData stream.");
			}

			entities = new LoadedEntity[oldFileHeader.count];
			for (int i=0; i<oldFileHeader.count; i++)
			{
				// Entities are parsed one after another from the same stream, so each read starts
				// where the previous one stopped.
				entities[i] = LoadedEntity.GetInstance(stream, oldFileHeader.head, crypted);
			}

			switch (oldFileHeader.head)
			{
				case "PDAB":
					device = Common.Data.AddNode("RIM Blackberry", true);
					break;
				case "PDAW":
					device = Common.Data.AddNode("WindowsCE/PocketPC", true);
					Common.Data.AddProperty("Vendor", device, "PocketPC Vendor");
					Common.Data.AddProperty("Device", device, "PocketPC/WindowsCE Device");
					break;
				case "PDPD":
					device = Common.Data.AddNode("Palm Demo", true);
					break;
				case "PDAS":
					device = Common.Data.AddNode("Palm OS - Based Device", true);
					break;
				default:
					device = Common.Data.AddNode(deviceName, true);
					break;
			}

			Common.Data.AddProperty("File version", device, oldFileHeader.version);
			DateTime dateTime = MyConvert.convertBytesToDateTime(oldFileHeader.sysTime);

			// Times that convert to DateTime.MinValue are left out of the device properties.
			if( DateTime.MinValue != dateTime )
			{
				Common.Data.AddProperty("Acquisition Time", device, dateTime);
			}

			dateTime = MyConvert.convertBytesToDateTime(oldFileHeader.deviceTime);

			if( DateTime.MinValue != dateTime )
			{
				Common.Data.AddProperty("Device Time", device, dateTime);
			}

			dateTime = MyConvert.convertBytesToDateTime(oldFileHeader.deviceTimeStamp);

			if( DateTime.MinValue != dateTime )
			{
				Common.Data.AddProperty("Device Time Stamp", device, dateTime);
			}

			Common.Data.SaveProperty(device);
			Common.Data.SetTypes(device);

			for (int i=0; i<oldFileHeader.count; i++)
			{
				// Entities with needToRead false are loaded with length 0.
				int length = entities[i].needToRead ? entities[i].Size : 0;
				uint offset = entities[i].streamOffset;

				if( (oldFileHeader.head == "PDAW") && (entities[i].streamName.ToLower() == "small"))
				{
					// For PDAW, data in the Small stream starts 10 bytes past the recorded offset.
					offset += 10;
				}

				//
				// Load from microsoft ole2 storage.
				//

				byte[] bData = null;

				if( crypted )
				{
					if( entities[i].streamName.ToLower() == "small" )
					{
						// Rejects slices outside small; comparing length with small.Length -
						// offset avoids overflow in offset + length. With 100 bytes, offset 90 and
						// length 20, 20 > 10 throws.
						if( (small == null) || (length < 0) || (offset > small.Length) || (length > small.Length - offset) )
						{
							throw new InvalidDataException("Entity data lies outside the Small stream.");
						}

						bData = new byte[length];
						System.Array.Copy(small, (int)offset, bData, 0, length);
					}
					else
					{
						// Entities in other streams are loaded still encrypted and decrypted here
						// one at a time.
						bData = entities[i].LoadData(iStorageWrapper, (uint)length, offset, true);

						Cryptor.SetService(global::Model.Data.ServiceEnum.Key2k, "");

						byte[] outData = new byte[bData.Length];
						System.Runtime.InteropServices.GCHandle pinnedData = System.Runtime.InteropServices.GCHandle.Alloc(outData, System.Runtime.InteropServices.GCHandleType.Pinned);
						int itemSize;
						try
						{
							itemSize = Cryptor.DecryptData(bData, pinnedData.AddrOfPinnedObject());
						}
						finally
						{
							pinnedData.Free();
						}

						bData = new byte[itemSize];
						System.Array.Copy(outData, 0, bData, 0, itemSize);
					}
				}
				else
				{
					bData = entities[i].LoadData(iStorageWrapper, (uint)length, offset, false);
				}

				// Size now reflects the bytes actually loaded, after any decryption, and AddData
				// stores it.
				entities[i].Size = bData.Length;
				AddData(entities[i], bData);
				OnGotNextEntity(i, entities[i].Path + entities[i].Name);
			}

			// Any exception while closing is ignored, so OnFinishProcess still runs.
			try
			{
				foreach (FileObject file in iStorageWrapper.FileObjectsCollection)
				{
					if( file.FileStream != null )
					{
						file.FileStream.Close();
					}
				}
				iStorageWrapper.CloseStorage();
			}
			catch{}

			OnFinishProcess();

			Tracer.Unindent();
		}
	}
}
