/*
 * Manages a database kept on disk as a set of sibling files that share one base name: a data file
 * whose extension depends on the current service, a view file, an MD5 checksum file, a version
 * file, and also a hash file and a storage file. New creates the data and view storages through
 * Factory wrappers and writes the version file. Open builds the node tree from the data file, or
 * converts a source file into a fresh storage for some services, and then loads the view. Close
 * releases the tree, records checksums in the reloaded view and rewrites the version file. All of
 * these share state through Common: Common.Data.Root holds the tree, Common.Model.ViewStorage the
 * open view wrapper and Common.View the view object. The backup helpers copy the four core files
 * into a "(Backup)" folder and move them back, and SaveAs saves through a temporary copy so the
 * old name keeps its pre-save files.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Xml;
using System.Collections;
using Foundation;
using GALRALIX.DatabaseModel.Collections;
using GALRALIX.DatabaseModel.Database;
using GALRALIX.DatabaseModel.Convertors;
using Foundation.Diagnostics;
using GALRALIX.DatabaseModel.Storage;
using System.Xml.Serialization;
using Utils;
using Model.Data;
using Exception = System.Exception;

namespace GALRALIX.DatabaseModel.Disk
{
    /// <summary>
    /// Implements both format interfaces over the shared Common state, so calls made on different
    /// instances act on the same open database, view and storages.
    /// </summary>
    public class FastFormat1_2_1 : IDBFormat, ICurrentFormat
    {
        #region const declarations
		/// <summary>
		/// DOCUMENT is static, so every construction resets the data file extension for all
		/// instances from whatever Common.Service holds at that moment. Common.Service must be set
		/// before an instance is created.
		/// </summary>
		public FastFormat1_2_1()
		{
			DOCUMENT = Model.ServiceToExt(Common.Service);
		}

        /// <summary>
        /// 空数据文件，相当于备份
        /// </summary>
        private const string OBSOLETE = ".backup";
        /// <summary>
        /// Both SaveVersion and VersionControl take the MD5 of this string, one byte per character.
        /// Changing it makes VersionControl return false for version files written with the old
        /// value.
        /// </summary>
        private const string _version = "1.2.3.0";
        /// <summary>
        /// 数据文件扩展名
        /// </summary>
        private static string DOCUMENT = ".pda";
        /// <summary>
        /// The MD5 and HASH suffixes are added after DOCUMENT, not instead of it. With base "case"
        /// and the default extension, the checksum file is "case.pda.md5" and the version file is
        /// "case.vrs".
        /// </summary>
        private const string VIEW = ".viw";
        private const string MD5 = ".md5";
        private const string VERSION = ".vrs";
        private const string HASH = ".hash";
        private const string STORAGE = ".ldo";
        #endregion

        #region Обработка файлов
        /// <summary>
        /// Delete files.
        /// </summary>
        /// <param name="name"></param>
        public void DeleteFiles(string name)
        {
            // Only the base name and directory of the argument are used, so "C:\cases\a.pda" and
            // "C:\cases\a.xyz" remove the same files. Missing files are skipped, but an exception
            // from File.Delete stops the method and leaves the later files in place.
            string FileName = Path.GetFileNameWithoutExtension(name);
            string Directory = Path.GetDirectoryName(name);
            // A separator is added only for a non-empty directory. A bare name such as "a.pda"
            // therefore resolves to "a" plus each extension in the current working directory.
            // Every method below builds paths the same way.
            Directory = (Directory == null || Directory == string.Empty) ? "" : Directory + Path.DirectorySeparatorChar;
            if (File.Exists(Directory + FileName + DOCUMENT))
                File.Delete(Directory + FileName + DOCUMENT);
            if (File.Exists(Directory + FileName + VIEW))
                File.Delete(Directory + FileName + VIEW);
            if (File.Exists(Directory + FileName + DOCUMENT + MD5))
                File.Delete(Directory + FileName + DOCUMENT + MD5);
            if (File.Exists(Directory + FileName + VERSION))
                File.Delete(Directory + FileName + VERSION);
            if (File.Exists(Directory + FileName + STORAGE))
                File.Delete(Directory + FileName + STORAGE);
            if (File.Exists(Directory + FileName + DOCUMENT + HASH))
                File.Delete(Directory + FileName + DOCUMENT + HASH);
        }

        /// <summary>
        /// Try delete files.
        /// </summary>
        /// <param name="name"></param>
        private void TryDeleteAllFiles(string name)
        {
            //actually here we just try to delete all files not throwing an exception, and then, if there is an exception
            //we save it and rethrow it.
            string FileName = Path.GetFileNameWithoutExtension(name);
            // Covers the same six files as DeleteFiles. Only UnauthorizedAccessException is
            // caught, so any other IOException escapes at once and the remaining files are not
            // tried.
            string Directory = Path.GetDirectoryName(name);
            Directory = (Directory == null || Directory == string.Empty) ? "" : Directory + Path.DirectorySeparatorChar;
            // Each catch overwrites this variable, so when several deletions fail only the last
            // failure is thrown at the end and the earlier ones are lost.
            Exception exc = null;
            if (File.Exists(Directory + FileName + DOCUMENT))
            {
                try
                {
                    File.Delete(Directory + FileName + DOCUMENT);
                }
                catch (UnauthorizedAccessException err)
                {
                    exc = err;//removing this file failed.
                }
            }
            if (File.Exists(Directory + FileName + VIEW))
            {
                try
                {
                    File.Delete(Directory + FileName + VIEW);
                }
                catch (UnauthorizedAccessException err)
                {
                    exc = err;//removing this file failed.
                }
            }
            if (File.Exists(Directory + FileName + DOCUMENT + MD5))
            {
                try
                {
                    File.Delete(Directory + FileName + DOCUMENT + MD5);
                }
                catch (UnauthorizedAccessException err)
                {
                    exc = err;//removing this file failed.
                }
            }
            if (File.Exists(Directory + FileName + VERSION))
            {
                try
                {
                    File.Delete(Directory + FileName + VERSION);
                }
                catch (UnauthorizedAccessException err)
                {
                    exc = err;//removing this file failed.
                }
            }
            if (File.Exists(Directory + FileName + STORAGE))
            {
                try
                {
                    File.Delete(Directory + FileName + STORAGE);
                }
                catch (UnauthorizedAccessException err)
                {
                    exc = err;//removing this file failed.
                }
            }
            if (File.Exists(Directory + FileName + DOCUMENT + HASH))
            {
                try
                {
                    File.Delete(Directory + FileName + DOCUMENT + HASH);
                }
                catch (UnauthorizedAccessException err)
                {
                    exc = err;//removing this file failed.
                }
            }
            if (exc != null)
                throw exc;//we save an exception.
        }

        /// <summary>
        /// Open storages.
        /// </summary>
        /// <param name="name"></param>
        protected void OpenStorages(string name)
        {
            string FileName = Path.GetFileNameWithoutExtension(name);
            string Directory = Path.GetDirectoryName(name);
            Directory = (Directory == null || Directory == string.Empty) ? "" : Directory + Path.DirectorySeparatorChar;

            // Only the view file is opened here. The data file is opened separately by OpenData.
            string viewFile = Directory + FileName + VIEW;
            IWrapper result = Factory.Instance.CreateWrapper();
            result.OpenStorage(viewFile);
            // The wrapper is published through Common so that LoadView, SaveView and CloseStorages
            // can reach it later. Any previous wrapper is replaced without being closed here.
            Common.Model.ViewStorage = result;
        }

        /// <summary>
        /// Close storages.
        /// </summary>
        protected void CloseStorages()
        {
            // The wrapper is closed but the reference is kept, so Common.Model.ViewStorage still
            // points at the closed wrapper until OpenStorages or New replaces it.
            if (Common.Model.ViewStorage != null)
                Common.Model.ViewStorage.CloseStorage();
        }

        /// <summary>
        /// Copies only the data, view, checksum and version files, overwriting any existing targets.
        /// The hash and storage files are not carried over.
        /// </summary>
        protected virtual void Copy(string oldName, string newName)
        {
            // Names are split as in DeleteFiles. A target without a directory, such as the
            // temporary name used by SaveAs, is written in the current working directory. The
            // target directory is not created, and a missing source file is skipped without any
            // error.
            string oldFile = Path.GetFileNameWithoutExtension(oldName);
            string oldDirectory = Path.GetDirectoryName(oldName);
            string newFile = Path.GetFileNameWithoutExtension(newName);
            string newDirectory = Path.GetDirectoryName(newName);

            oldDirectory = (oldDirectory == null || oldDirectory == string.Empty) ? "" : oldDirectory + Path.DirectorySeparatorChar;
            newDirectory = (newDirectory == null || newDirectory == string.Empty) ? "" : newDirectory + Path.DirectorySeparatorChar;
            
            //database file.
            if (File.Exists(oldDirectory + oldFile + DOCUMENT))
            {
                // Passing true lets each copy overwrite a target file left over from an earlier
                // run.
                File.Copy(oldDirectory + oldFile + DOCUMENT, newDirectory + newFile + DOCUMENT,true);
            }

            //view.
            if (File.Exists(oldDirectory + oldFile + VIEW))
            {
                 File.Copy(oldDirectory + oldFile + VIEW, newDirectory + newFile + VIEW,true);
            }

            //checksum.
            if (File.Exists(oldDirectory + oldFile + DOCUMENT + MD5))
            {
                File.Copy(oldDirectory + oldFile + DOCUMENT + MD5, newDirectory + newFile + DOCUMENT + MD5, true);
            }

            //version.
            if (File.Exists(oldDirectory + oldFile + VERSION))
            {
                File.Copy(oldDirectory + oldFile + VERSION, newDirectory + newFile + VERSION,true);
            }
        }

        protected virtual void Rename(string oldName, string newName)
        {
            // Moves the same four files that Copy copies. The hash and storage files keep the old
            // base name.
            string oldFile = Path.GetFileNameWithoutExtension(oldName);
            string oldDirectory = Path.GetDirectoryName(oldName);
            string newFile = Path.GetFileNameWithoutExtension(newName);
            string newDirectory = Path.GetDirectoryName(newName);

            oldDirectory = (oldDirectory == null || oldDirectory == string.Empty) ? "" : oldDirectory + Path.DirectorySeparatorChar;
            newDirectory = (newDirectory == null || newDirectory == string.Empty) ? "" : newDirectory + Path.DirectorySeparatorChar;

            //database file.
            if (File.Exists(oldDirectory + oldFile + DOCUMENT))
            {
                // Any existing target is deleted first, because File.Move raises an IOException
                // when the destination already exists. Deleting it makes the rename replace the
                // target.
                if (File.Exists(newDirectory + newFile + DOCUMENT))
                    File.Delete(newDirectory + newFile + DOCUMENT);
                File.Move(oldDirectory + oldFile + DOCUMENT, newDirectory + newFile + DOCUMENT);
            }

            //view.
            if (File.Exists(oldDirectory + oldFile + VIEW))
            {
                if (File.Exists(newDirectory + newFile + VIEW))
                    File.Delete(newDirectory + newFile + VIEW);
                File.Move(oldDirectory + oldFile + VIEW, newDirectory + newFile + VIEW);
            }

            //checksum.
            if (File.Exists(oldDirectory + oldFile + DOCUMENT + MD5))
            {
                if (File.Exists(newDirectory + newFile + DOCUMENT + MD5))
                    File.Delete(newDirectory + newFile + DOCUMENT + MD5);
                File.Move(oldDirectory + oldFile + DOCUMENT + MD5, newDirectory + newFile + DOCUMENT + MD5);
            }

            //version.
            if (File.Exists(oldDirectory + oldFile + VERSION))
            {
                if (File.Exists(newDirectory + newFile + VERSION))
                    File.Delete(newDirectory + newFile + VERSION);
                File.Move(oldDirectory + oldFile + VERSION, newDirectory + newFile + VERSION);
            }
        }

        /// <summary>
        /// Version control.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual bool VersionControl(string name)
        {
            // Returns false when the version file is missing. Otherwise it returns true only if
            // the file holds the hex MD5 of _version, as written by SaveVersion.
            string FileName = Path.GetFileNameWithoutExtension(name);
            string Directory = Path.GetDirectoryName(name);
            Directory = (Directory == null || Directory == string.Empty) ? "" : Directory + "/";
            Tracer.WriteLine(Directory + FileName + VERSION);
            if (!File.Exists(Directory + FileName + VERSION))
                return false;//missing file version.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            // Each character is cast to one byte. This matches SaveVersion exactly, and the two
            // methods must keep the same conversion or their hashes will differ.
            char[] chars = _version.ToCharArray();
            byte[] bytes = new byte[chars.Length];
            for (int i = 0; i < chars.Length; i++)
                bytes[i] = (byte)chars[i];
            // The expected value is the hex of that MD5, 32 characters. Hashes.BytesToString,
            // used by SaveVersion, writes it in capitals, so the case of the digits is ignored.
            bytes = md5.ComputeHash(bytes);
            StringBuilder versionString = new StringBuilder("");
            foreach (byte b in bytes)
                versionString.Append(b.ToString("x2"));

            //compare current version md5 with readed.
            FileInfo fileInfo = new FileInfo(Directory + FileName + VERSION);
            // The file length in bytes is used as the char count. This holds for the ASCII hex
            // text that SaveVersion writes.
            FileStream source = new FileStream(Directory + FileName + VERSION, FileMode.Open, FileAccess.Read);
            source.Seek(0, SeekOrigin.Begin);
            BinaryReader reader = new BinaryReader(source);
            chars = reader.ReadChars((int)fileInfo.Length);
            // Closing the reader also closes the FileStream underneath it, so the file is not held
            // open after the check.
            reader.Close();

            //convert char[]to StringBuiler.
            StringBuilder readedString = new StringBuilder("");
            // The line break that StreamWriter.WriteLine adds ("\r\n" on Windows, "\n" elsewhere)
            // is left out, so 32 chars are compared whichever platform wrote the file.
            for (int i = 0; i < chars.Length; i++)
                if (chars[i] != '\r' && chars[i] != '\n')
                    readedString.Append(chars[i]);
            //compare.
            return string.Equals(versionString.ToString(), readedString.ToString(), StringComparison.OrdinalIgnoreCase);
        }
        #endregion

        #region Реализация ICurrentFormat

        /// <summary>
        /// Creates new database.
        /// </summary>
        /// <param name="name"></param>
        public virtual void New(string name)
        {
            try
            {
                // Tracer.Unindent is reached only on success. A failure goes to the catch and
                // leaves the indent level raised.
                Tracer.Indent();
                Tracer.WriteLine("New", this.ToString());

                string FileName = Path.GetFileNameWithoutExtension(name);
                string Directory = Path.GetDirectoryName(name);
                Directory = (Directory == null || Directory == string.Empty) ? "" : Directory + Path.DirectorySeparatorChar;
                // Creates the target folder, along with any missing parents, before any file is
                // written into it.
                if ((string.Empty != Directory) && (Directory != null))
                    System.IO.Directory.CreateDirectory(Directory);//Create directory.

                //Delete exists files.
                DeleteFiles(name);

                //Database file.
                string DatabasePath = Directory + FileName + DOCUMENT;
                IWrapper currentWrapper = Factory.Instance.CreateWrapper();
                currentWrapper.CreateStorage(DatabasePath);
                // Common.Data.Root must already exist, because only its Wrapper is replaced here.
                // The tree itself is not rebuilt.
                Common.Data.Root.Wrapper = currentWrapper;

                //View file.
                string ViewPath = Directory + FileName + VIEW;
                IWrapper viewWrapper = Factory.Instance.CreateWrapper();
                viewWrapper.CreateStorage(ViewPath);
                // The view wrapper has to be in Common before SaveView runs, because SaveView
                // writes through Common.Model.ViewStorage.
                Common.Model.ViewStorage = viewWrapper;
                SaveView(Common.View);

                //save version.
                SaveVersion(Directory + FileName + VERSION);

                Tracer.Unindent();
            }
            catch (Exception e)
            {
                Tracer.WriteLine(e.Message + "\n\n" + e.StackTrace, "Create new database error");
                // The exception is logged with its stack trace and then passed to the caller.
                throw e;
            }
        }

        /// <summary>
        /// Get memento value.
        /// </summary>
        /// <param name="dataBuffer"></param>
        /// <returns></returns>
        protected virtual Node.Memento GetTypes(byte[] dataBuffer)
        {
            // Buffer layout: byte 0 is Type, byte 1 is ValueType, bytes 2–5 are ID, bytes 6–9 are
            // SubItemsCount, and the rest is the title body. A buffer of 10 bytes or fewer returns
            // a memento with default fields.
            Node.Memento memento = new Node.Memento();
            if (dataBuffer.Length > 10)
            {
                byte[] rtnBuffer = new byte[dataBuffer.Length - 10];
                Array.Copy(dataBuffer, 10, rtnBuffer, 0, rtnBuffer.Length);//Get body part. 
                byte[] intBuffer = new byte[4];
                // A body longer than 7 bytes whose bytes at length−6 and length−5 are both zero is
                // taken to end in a 6-byte trailer. For a 20-byte buffer the body has 10 bytes:
                // body[4] and body[5] are checked, body[6..9] is read as the flag, and body[0..3]
                // becomes the title.
                if ((rtnBuffer.Length > 7) && (rtnBuffer[rtnBuffer.Length - 6] == 0) && (rtnBuffer[rtnBuffer.Length - 5] == 0))
                {//unicode.
                    Array.Copy(rtnBuffer, rtnBuffer.Length - 4, intBuffer, 0, 4);
                    UInt32 unicodeFlag = MyConvert.convertBytesToInt32(intBuffer);
                    // The top bit of the trailing 4-byte value selects UTF-16 over ASCII. In both
                    // cases the 6 trailer bytes are left out of the title.
                    if ((unicodeFlag & 0x80000000) == 0x80000000)
                        memento.Title = new UnicodeEncoding().GetString(rtnBuffer, 0, rtnBuffer.Length - 6);
                    else
                        memento.Title = new ASCIIEncoding().GetString(rtnBuffer, 0, rtnBuffer.Length - 6);
                }
                else
                    memento.Title = new ASCIIEncoding().GetString(rtnBuffer, 0, rtnBuffer.Length);
                Array.Copy(dataBuffer, 2, intBuffer, 0, intBuffer.Length);
                memento.ID = (int)MyConvert.convertBytesToInt32(intBuffer);
                Array.Copy(dataBuffer, 6, intBuffer, 0, intBuffer.Length);
                memento.SubItemsCount = (int)(MyConvert.convertBytesToInt32(intBuffer));
                memento.Type = dataBuffer[0];
                memento.ValueType = dataBuffer[1];
            }
            return memento;
        }

        /// <summary>
        /// Read properties.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        protected virtual Node ReadProperty(Node node, string name)
        {
            // Looks up "<name>.properties" in the given node's storage, which is the parent of the
            // item named. Returns null when that stream is absent or when deserialization fails; a
            // failure is only traced.
            Node properties = null;
            if (node.Wrapper.FileObjectsCollection.Find(name + ".properties"))
            {
                byte[] dataBuffer = node.Wrapper.LoadFromStream(name + ".properties", Common.Service);
                MemoryStream stream = new MemoryStream(dataBuffer);
                stream.Seek(0, SeekOrigin.Begin);
                Serializer serializer = new Serializer(typeof(DatabaseModel.Database.Node));
                try
                {
                    properties = (DatabaseModel.Database.Node)serializer.Deserialize(stream);
                }
                catch (Exception ex)
                {
                    Tracer.WriteLine("[System.Exception]: " + ex.Message);
                }
                stream.Close();
            }
            return properties;
        }

        /// <summary>
        /// Read type.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        protected virtual Node.Memento ReadTypes(Node node, string name)
        {
            // Returns null when there is no "<name>.types" stream. Callers pass the result
            // straight to SetMemento.
            Node.Memento types = null;
            if (node.Wrapper.FileObjectsCollection.Find(name + ".types"))
            {
                byte[] dataBuffer = node.Wrapper.LoadFromStream(name + ".types", Common.Service);
                types = GetTypes(dataBuffer);
            }
            return types;
        }

        /// <summary>
        /// Read grid.
        /// </summary>
        /// <param name="node"></param>
        /// <param name="name"></param>
        protected virtual GridValue ReadGrid(Node node, string name)
        {
            GridValue value = null;
            // Stream.Null lets the finally block call Close even when LoadFromStream throws before
            // a MemoryStream is assigned.
            Stream stream = Stream.Null;
            try
            {
                byte[] dataBuffer = node.Wrapper.LoadFromStream(name, Common.Service);
                stream = new MemoryStream(dataBuffer);
                stream.Seek(0, SeekOrigin.Begin);
                Serializer serializer = new Serializer(typeof(GridValue));
                value = (GridValue)serializer.Deserialize(stream);
            }
            catch (GALRALIX.DatabaseModel.Storage.Exception)
            {
                // Storage exceptions are rethrown unchanged. Other exceptions also reach the
                // caller after the finally block has run.
                throw;
            }
            finally
            {
                stream.Close();
            }
            return value;
        }

        /// <summary>
        /// Get node.
        /// </summary>
        /// <param name="node"></param>
        protected void GetNode(Node node)
        {
            // Refreshes the wrapper's object list before it is walked. The list is then used both
            // for iteration and for the Find calls in ReadProperty and ReadTypes.
            node.Wrapper.EnumIStorageObject();
            foreach (FileObject objectInfo in node.Wrapper.FileObjectsCollection)
            {
                if (objectInfo.FileType == FileType.Storage)
                {
                    // A sub-storage becomes a folder node. Its own contents are loaded first, and
                    // then its properties and types are read from the parent's wrapper under the
                    // folder's name.
                    Node item = Common.Data.OpenNode(objectInfo.FileName, node, true);
                    GetNode(item);
                    item.Property = ReadProperty(node, objectInfo.FileName);
                    item.SetMemento(ReadTypes(node, objectInfo.FileName));
                }
                if (objectInfo.FileType == FileType.Stream)
                {
                    string Extension = Path.GetExtension(objectInfo.FileName);
                    // A ".binary" stream becomes a locked node holding an empty binary Value. The
                    // bytes stay in storage and are not loaded here.
                    if (Extension == ".binary")
                    {
                        string name = Path.GetFileNameWithoutExtension(objectInfo.FileName);
                        Node file = Common.Data.OpenNode(name, node, false);
                        Value binValue = new Value(file);	 //DataType.Binary
                        binValue.Type = DataType.Binary;
                        file.NodeType = NodeTypeEnum.Locked;
                        file.DataEntity = binValue;
                        file.Property = ReadProperty(node, name);
                        file.SetMemento(ReadTypes(node, name));
                    }
                    // A bare ".types" stream only makes a node when its memento marks external
                    // storage. Types that belong to other items are read again alongside them, so
                    // they do not create duplicate nodes.
                    if (Extension == ".types")
                    {
                        string name = Path.GetFileNameWithoutExtension(objectInfo.FileName);
                        Node.Memento memento = ReadTypes(node, name);
                        if (memento.StorageType == StorageType.External)
                        {
                            Node file = Common.Data.OpenNode(name, node, false);

                            Value extValue = new Value(file);
                            extValue.Type = DataType.Binary;
                            file.NodeType = NodeTypeEnum.Locked;
                            file.DataEntity = extValue;
                            file.SetMemento(memento);
                            file.Property = ReadProperty(node, name);
                        }
                    }
                    if (Extension == ".grid")
                    {
                        string name = Path.GetFileNameWithoutExtension(objectInfo.FileName);
                        Node file = Common.Data.OpenNode(name, node, false);

                        // ReadGrid is given the full stream name including ".grid", while
                        // properties and types use the name without the extension.
                        GridValue value = ReadGrid(node, objectInfo.FileName);
                        value.Node = file;
                        file.DataEntity = value;
                        // The deserialized grid and every one of its cells are linked to the new
                        // node, so each value refers to the tree entry that owns it.
                        foreach (DatabaseModel.Database.Row row in value.Rows)
                        {
                            foreach (DatabaseModel.Database.Value cell in row.Values)
                            {
                                cell.Node = file;
                            }
                        }
                        file.Property = ReadProperty(node, name);
                        file.SetMemento(ReadTypes(node, name));
                    }
                }
            }
            // Children are sorted after all of them have been added. Hash properties are then
            // copied for this whole subtree, and this also runs again at each level of the
            // recursion.
            node.Nodes.Sort(new NodeComparer());
            ReadHashFormProperties(node);
        }

        /// <summary>
        /// Hash values are currently stored in node property.
        /// Get hash from node properties.
        /// </summary>
        /// <param name="node"></param>
        private void ReadHashFormProperties(Node node)
        {
            // Works bottom-up: children are handled before the node itself. Only nodes whose
            // DataEntity is a Value receive hashes, and a missing property leaves the existing
            // hash field unchanged.
            foreach (Node child in node.Nodes)
            {
                ReadHashFormProperties(child);
            }
            if (node.DataEntity is Value)
            {
                Value result = Common.Data.GetProperty(Hashes.nameMD5, node);
                if (result != null)
                {
                    ((node.DataEntity as Value).Hash).MD5 = result.ToString();
                }
                result = Common.Data.GetProperty(Hashes.nameSHA1, node);
                if (result != null)
                {
                    ((node.DataEntity as Value).Hash).SHA1 = result.ToString();
                }
            }
        }

        private void ConvertNode(Node fromNode, Node toNode)
        {
            // Copies the tree read through ConvertFromService into toNode's wrapper. Each stream
            // name is rewritten with its base name in upper case and its extension kept, for
            // example "Inbox.grid" becomes "INBOX.grid".
            fromNode.Wrapper.EnumIStorageObject();
            foreach (FileObject objectInfo in fromNode.Wrapper.FileObjectsCollection)
            {
                if (objectInfo.FileType == FileType.Storage)
                {
                    Node from = Common.Data.OpenNode(objectInfo.FileName, fromNode, true);
                    // The target folder is created and filled recursively before its own
                    // properties and types are copied into toNode's wrapper, which is the parent
                    // storage.
                    Node to = Common.Data.AddNode(objectInfo.FileName, toNode, true);
                    ConvertNode(from, to);

                    if (fromNode.Wrapper.FileObjectsCollection.Find(objectInfo.FileName + ".properties"))
                    {
                        byte[] dataBuffer = fromNode.Wrapper.LoadFromStream(objectInfo.FileName + ".properties", Common.Model.ConvertFromService);
                        toNode.Wrapper.SaveToStream(objectInfo.FileName.ToUpper() + ".properties", dataBuffer);
                        MemoryStream stream = new MemoryStream(dataBuffer);
                        stream.Seek(0, SeekOrigin.Begin);
                        Serializer serializer = new Serializer(typeof(DatabaseModel.Database.Node));
                        // Unlike the binary branch, a deserialization failure here is not caught
                        // and stops the whole conversion.
                        to.Property = (DatabaseModel.Database.Node)serializer.Deserialize(stream);
                        stream.Close();
                    }
                    if (fromNode.Wrapper.FileObjectsCollection.Find(objectInfo.FileName + ".types"))
                    {
                        byte[] dataBuffer = fromNode.Wrapper.LoadFromStream(objectInfo.FileName + ".types", Common.Model.ConvertFromService);
                        to.SetMemento(GetTypes(dataBuffer));
                        // SetTypes writes the memento to the new storage, so the converted
                        // database keeps the type data without re-reading it later.
                        Common.Data.SetTypes(to);
                    }
                }
                if (objectInfo.FileType == FileType.Stream)
                {
                    string Extension = Path.GetExtension(objectInfo.FileName);
                    if (Extension == ".binary")
                    {
                        string name = Path.GetFileNameWithoutExtension(objectInfo.FileName);
                        Common.Data.OpenNode(name, fromNode, false);
                        Node to = Common.Data.AddNode(name, toNode, false);
                        // The binary content is copied byte for byte under the upper-cased name,
                        // while the in-memory node gets only an empty locked binary Value.
                        byte[] buffer = fromNode.Wrapper.LoadFromStream(objectInfo.FileName, Common.Model.ConvertFromService);
                        string upperName = Path.GetFileNameWithoutExtension(objectInfo.FileName).ToUpper() + Path.GetExtension(objectInfo.FileName);
                        toNode.Wrapper.SaveToStream(upperName, buffer);
                        Value binValue = new Value(to);
                        binValue.Type = DataType.Binary;
                        to.NodeType = NodeTypeEnum.Locked;
                        to.DataEntity = binValue;
                        if (fromNode.Wrapper.FileObjectsCollection.Find(name + ".properties"))
                        {
                            buffer = fromNode.Wrapper.LoadFromStream(name + ".properties", Common.Model.ConvertFromService);
                            toNode.Wrapper.SaveToStream(name.ToUpper() + ".properties", buffer);
                            MemoryStream stream = new MemoryStream(buffer);
                            stream.Seek(0, SeekOrigin.Begin);
                            Serializer serializer = new Serializer(typeof(DatabaseModel.Database.Node));
                            try
                            {
                                to.Property = (DatabaseModel.Database.Node)serializer.Deserialize(stream);
                            }
                            catch (Exception ex)
                            {
                                Tracer.WriteLine("[System.Exception]: " + ex.Message);
                            }
                            stream.Close();
                        }
                        if (fromNode.Wrapper.FileObjectsCollection.Find(name + ".types"))
                        {
                            buffer = fromNode.Wrapper.LoadFromStream(name + ".types", Common.Model.ConvertFromService);
                            to.SetMemento(GetTypes(buffer));
                            Common.Data.SetTypes(to);
                        }
                    }
                    // Grids are deserialized here so the new node holds the full GridValue, and
                    // the raw bytes are also stored in the target.
                    if (Extension == ".grid")
                    {
                        string name = Path.GetFileNameWithoutExtension(objectInfo.FileName);
                        Common.Data.OpenNode(name, fromNode, false);
                        Node to = Common.Data.AddNode(name, toNode, false);
                        byte[] buffer = fromNode.Wrapper.LoadFromStream(objectInfo.FileName, Common.Model.ConvertFromService);
                        toNode.Wrapper.SaveToStream(name.ToUpper() + ".grid", buffer);
                        MemoryStream stream = new MemoryStream(buffer);
                        stream.Seek(0, SeekOrigin.Begin);
                        Serializer serializer = new Serializer(typeof(GridValue));
                        GridValue value = (GridValue)serializer.Deserialize(stream);
                        value.Node = to;
                        stream.Close();
                        to.DataEntity = value;
                        foreach (DatabaseModel.Database.Row row in value.Rows)
                        {
                            foreach (DatabaseModel.Database.Value cell in row.Values)
                            {
                                cell.Node = to;
                            }
                        }
                        if (fromNode.Wrapper.FileObjectsCollection.Find(name + ".properties"))
                        {
                            buffer = fromNode.Wrapper.LoadFromStream(name + ".properties", Common.Model.ConvertFromService);
                            toNode.Wrapper.SaveToStream(name.ToUpper() + ".properties", buffer);
                            stream = new MemoryStream(buffer);
                            stream.Seek(0, SeekOrigin.Begin);
                            serializer = new Serializer(typeof(DatabaseModel.Database.Node));
                            to.Property = (DatabaseModel.Database.Node)serializer.Deserialize(stream);
                            stream.Close();
                        }
                        if (fromNode.Wrapper.FileObjectsCollection.Find(name + ".types"))
                        {
                            buffer = fromNode.Wrapper.LoadFromStream(name + ".types", Common.Model.ConvertFromService);
                            to.SetMemento(GetTypes(buffer));
                            Common.Data.SetTypes(to);
                        }
                        // Every other stream that GetFileNames returns for the grid's name, apart
                        // from its types, properties and grid streams, is copied verbatim under an
                        // upper-cased base name.
                        StringCollection collection = fromNode.Wrapper.FileObjectsCollection.GetFileNames(name);
                        foreach (string file in collection)
                        {
                            if (!Path.GetExtension(file).Equals(".types") &&
                                !Path.GetExtension(file).Equals(".properties") &&
                                !Path.GetExtension(file).Equals(".grid"))
                            {
                                string upperName = Path.GetFileNameWithoutExtension(file).ToUpper() + Path.GetExtension(file);
                                buffer = fromNode.Wrapper.LoadFromStream(file, Common.Model.ConvertFromService);
                                toNode.Wrapper.SaveToStream(upperName, buffer);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Opens the source file as a separate tree, creates the storage file with the STORAGE
        /// extension next to it, copies the tree into result, recounts items, and then closes the
        /// source tree.
        /// </summary>
        private void Convert(string dataFile, Node result)
        {
            //Open database file.
            Node from = new Node();
            from.Wrapper = Factory.Instance.CreateWrapper();
            from.Wrapper.OpenStorage(dataFile);

            //Create storage file.
            string FileName = Path.GetFileNameWithoutExtension(dataFile);
            string Directory = Path.GetDirectoryName(dataFile);
            Directory = (Directory == null || Directory == string.Empty) ? "" : Directory + Path.DirectorySeparatorChar;
            string ext = STORAGE;
            from.ExtStorage.Create(Directory + FileName + ext);

            //Convert database file.
            ConvertNode(from, result);
            Common.Data.SetItemCount();

            //Close database file.
            Common.Data.CloseAll(from);
        }

        /// <summary>
        /// Open database.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public virtual Node OpenData(string name)
        {
            try
            {
                Tracer.Indent();
                Tracer.WriteLine("OpenData " + name, this.ToString());
                string FileName = Path.GetFileNameWithoutExtension(name);
                string Directory = Path.GetDirectoryName(name);
                Directory = (Directory == null || Directory == string.Empty) ? "" : Directory + Path.DirectorySeparatorChar;

                //打开数据
                string ext = "";
                // While converting, the source file carries the extension of the service being
                // converted from rather than DOCUMENT. For example, base "a" becomes "a" plus that
                // service's extension.
                if (Common.Model.ConvertFromService != ServiceEnum.None)
                    ext = Model.ServiceToExt(Common.Model.ConvertFromService);
                else
                    ext = DOCUMENT;
                string DatabasePath = Directory + FileName + ext;


                Node root = new Node();
                root.Wrapper = Factory.Instance.CreateWrapper();
                // For these three services a new ".pds" storage is created under the same base
                // name and filled by conversion. Its item counts are then written back with
                // SetTypes, because the converted types are stored rather than only held in
                // memory.
                if (Common.Service == ServiceEnum.EDBX || Common.Service == ServiceEnum.PST || Common.Service == ServiceEnum.Outlook)
                {
                    root.Wrapper.CreateStorage(Directory + FileName + ".pds");
                    Convert(DatabasePath, root);
                    ProcessItemCounts(root, true);
                }
                else
                {
                    // For all other services the data file is opened in place and read into the
                    // tree, and the counts are kept in memory only.
                    root.Wrapper.OpenStorage(DatabasePath);
                    GetNode(root);
                    ProcessItemCounts(root, false);
                }
                Tracer.Unindent();
                // The root is returned, not stored; Open assigns it to Common.Data.Root.
                return root;
            }
            catch (Exception e)
            {
                Tracer.WriteLine(e.Message);
                throw;//Don't return the aquired resources on exception.
            }
        }

        /// <summary>
        /// A folder's ItemCount is the sum of SubItemsCount over its direct non-folder children;
        /// sub-folders add nothing to it. For example, items of 3 and 5 next to a sub-folder give
        /// 8. When save is true, every node except the root has its memento rewritten.
        /// </summary>
        private void ProcessItemCounts(Node node, bool save)
        {
            if (node.IsFolder())
            {
                int itemCount = 0;
                foreach (Node item in node.Nodes)
                {
                    if (!item.IsFolder())
                        itemCount += item.SubItemsCount;
                    ProcessItemCounts(item, save);
                }
                node.ItemCount = itemCount;
            }
            else
                node.ItemCount = node.SubItemsCount;

            if (save && node.parent != null)
                Common.Data.SetTypes(node);
        }

        /// <summary>
        /// Open view.
        /// </summary>
        /// <returns></returns>
        public virtual View OpenView(string name)
        {
            try
            {
                //open storages.
                Tracer.Indent();
                Tracer.WriteLine("OpenView " + name, this.ToString());
                // The view storage is always opened, even for the services that skip reading it,
                // so CloseView and SaveView can still use it later.
                OpenStorages(name);
                if (Common.Service == ServiceEnum.EDBX || Common.Service == ServiceEnum.PST || Common.Service == ServiceEnum.Outlook)
                    return new View();

                //load view.
                Stream stream = Stream.Null;
                View result = null;
                try
                {
                    byte[] dataBuffer = Common.Model.ViewStorage.LoadFromStream("view", Common.Service);
                    stream = new MemoryStream(dataBuffer);
                    stream.Seek(0, SeekOrigin.Begin);
                    Serializer serializer = new Serializer(typeof(View));
                    result = (View)serializer.Deserialize(stream);
                }
                catch (Exception e)
                {
                    Tracer.WriteLine(e.Message);
                    // The original error is traced and then replaced by a generic message. The
                    // outer catch closes the view storage before rethrowing.
                    throw new Exception("Error in open view data");
                }
                finally
                {
                    stream.Close();
                }
                // UpdateData runs only after a successful load, and before the view is handed to
                // the caller.
                result.UpdateData();
                Tracer.Unindent();
                return result;
            }
            catch (Exception e)
            {
                Tracer.WriteLine(e.Message);
                CloseStorages();
                throw;
            }
        }

        public virtual void Open(string name)
        {
            // Data is opened before the view. If OpenView fails, Common.Data.Root already holds
            // the new tree.
            Common.Data.Root = OpenData(name);
            Common.View = OpenView(name);
        }

        /// <summary>
        /// Close database,open from file each time.
        /// </summary>
        public virtual void CloseData(Node root)
        {
            Tracer.Indent();
            Tracer.WriteLine("CloseData", this.ToString());
            // An empty Database path means nothing is open, so nothing is closed.
            if (Common.Model.Database == string.Empty)
            {
                Tracer.Unindent();
                return;
            }
            Common.Data.CloseAll(root);
            Tracer.Unindent();
        }

        /// <summary>
        /// load the view;
        /// </summary>
        /// <returns></returns>
        private View LoadView()
        {
            // Does the same as the loading step in OpenView but skips UpdateData.
            // Common.Model.ViewStorage must already be open.
            Stream stream = Stream.Null;
            View result = null;
            try
            {
                byte[] dataBuffer = Common.Model.ViewStorage.LoadFromStream("view", Common.Service);
                stream = new MemoryStream(dataBuffer);
                stream.Seek(0, SeekOrigin.Begin);
                Serializer serializer = new Serializer(typeof(View));
                result = (View)serializer.Deserialize(stream);
            }
            catch (Exception e)
            {
                Tracer.WriteLine(e.Message);
                throw new Exception("Error in open view data");
            }
            finally
            {
                stream.Close();
            }
            return result;
        }

        /// <summary>
        /// Save the view.
        /// </summary>
        /// <param name="view"></param>
        private void SaveView(View view)
        {
            // For EDB the view is serialized fully into memory and then handed over as one byte
            // array. Other services stream the XML straight into the storage's write stream.
            if (Common.Service == ServiceEnum.EDB)//this one is buggy...That's why we use a trick.
            {
                MemoryStream ms = new MemoryStream();
                try
                {
                    XmlSerializer szer = new XmlSerializer(typeof(View));
                    szer.Serialize(ms, view);
                    Common.Model.ViewStorage.SaveToStream("view", ms.ToArray());
                }
                finally
                {
                    ms.Close();
                }
            }
            else//normal scenario operation.
            {
                Stream stream = Common.Model.ViewStorage.GetWriteStream("view");
                using (stream)
                {
                    try
                    {
                        XmlSerializer szer = new XmlSerializer(typeof(View));
                        szer.Serialize(stream, view);
                    }
                    catch (GALRALIX.DatabaseModel.Storage.Exception)
                    {
                        throw;
                    }
                    finally
                    {
                        stream.Close();
                    }
                }

            }
        }

        /// <summary>
        /// Save version.
        /// </summary>
        /// <param name="sFileName"></param>
        public virtual void SaveVersion(string sFileName)
        {
            // Produces the same hash that VersionControl expects. The StreamWriter truncates any
            // existing file and adds a line break after the hex text.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            char[] chars = _version.ToCharArray();
            byte[] bytes = new byte[chars.Length];
            for (int i = 0; i < chars.Length; i++)
                bytes[i] = (byte)chars[i];
            bytes = md5.ComputeHash(bytes);

            StreamWriter sw = new StreamWriter(sFileName);
            sw.WriteLine(Hashes.BytesToString(bytes));
            sw.Close();
        }

        /// <summary>
        /// Close view,but don't save view so we can't call it internally.
        /// </summary>
        public virtual void CloseView()
        {
            Tracer.Indent();
            Tracer.WriteLine("CloseView", this.ToString());
            if (Common.Model.Database == string.Empty)
            {
                Tracer.Unindent();
                return;
            }

            // The data file's base name comes from Common.Model.Database, which must hold the path
            // of the open database.
            string FileName = Path.GetFileNameWithoutExtension(Common.Model.Database);
            string Directory = Path.GetDirectoryName(Common.Model.Database);
            Directory = (Directory == null || Directory == string.Empty) ? "" : Directory + Path.DirectorySeparatorChar;

            //save md5
            FileStream stream1 = new FileStream(Directory + FileName + DOCUMENT + MD5, FileMode.Create, FileAccess.Write);
            // Hashes the file at Common.Model.Database itself, so its extension is whatever that
            // path has, not necessarily DOCUMENT.
            FileStream stream2 = new FileStream(Common.Model.Database, FileMode.Open, FileAccess.Read);
            StreamWriter streamWriter = new StreamWriter(stream1);

            // The in-memory view is closed and the stored copy reloaded. Both hashes are set on
            // the reloaded copy, which supplies the checksum line and the saved view.
            Common.View.Close();
            View view = LoadView();
            view.CaseInfo.OriginalMD5 = Hashes.BytesToString(GetStreamMD5(stream2));
            // ComputeHash reads the stream to its end, so without rewinding, the SHA1 would be
            // taken over no bytes at all.
            stream2.Seek(0, SeekOrigin.Begin);
            view.CaseInfo.OriginalSHA1 = Hashes.BytesToString(GetStreamSHA1(stream2));
            // Only the MD5 goes into the checksum file. The SHA1 is kept only inside the saved
            // view.
            streamWriter.WriteLine(view.CaseInfo.OriginalMD5);
            streamWriter.Close();
            stream1.Close();
            stream2.Close();

            //save view file.
            SaveView(view);
            CloseStorages();
            SaveVersion(Directory + FileName + VERSION);
            Tracer.Unindent();
        }

        /// <summary>
        /// 关闭
        /// </summary>
        public virtual void Close()
        {
            // The tree is closed and replaced by an empty root before CloseView runs. CloseView
            // reloads the view from storage and does not use the in-memory Common.View.
            CloseData(Common.Data.Root);
            Common.Data.Root = new Node("");
            CloseView();
        }

        /// <summary>
        /// Get md5 from stream.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        protected static byte[] GetStreamMD5(Stream s)
        {
            // Hashes from the stream's current position to its end. The caller is responsible for
            // positioning the stream.
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            return md5.ComputeHash(s);
        }

        /// <summary>
        /// Get sha1 from stream.
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        protected static byte[] GetStreamSHA1(Stream s)
        {
            SHA1 sha1 = SHA1.Create();
            return sha1.ComputeHash(s);
        }

        /// <summary>
        /// Clear database.
        /// </summary>
        protected bool ClearDatabase()
        {
            bool ret = false;
            ArrayList updatedNodes = new ArrayList();
            // The view is cleared before the nodes. Every node that ClearNode reports as changed
            // then has its memento written back.
            Common.View.Clear();
            ret = Common.Data.ClearNode(Common.Data.Root, updatedNodes);
            foreach (Node node in updatedNodes)
                Common.Data.SetTypes(node);//update memento in db file.
            // Returns what ClearNode reported. Save ignores this value.
            return ret;
        }

        /// <summary>
        /// Save database.
        /// </summary>
        public virtual void Save(string name)
        {
            try
            {
                // Runs before the trace indent, so a failure while clearing is reported before any
                // Save trace line appears.
                ClearDatabase();
                Tracer.Indent();
                Tracer.WriteLine("Save", this.ToString());
                SaveView(Common.View);
                Tracer.Unindent();
            }
            catch (System.Threading.ThreadAbortException e)
            {
                Tracer.WriteLine(e.Message);
                throw;
            }
            catch (System.InvalidOperationException e)
            {
                Tracer.WriteLine(e.Message);
                // The message box is skipped when the wrapped cause is a thread abort. All three
                // catch blocks rethrow the original exception.
                if (e.InnerException == null || e.InnerException.GetType() != typeof(System.Threading.ThreadAbortException))
                    SystemClass.ShowMessageBox(e.Message + "\n\n" + e.StackTrace, "Error saving database");
                throw;
            }
            catch (XmlException e)
            {
                Tracer.WriteLine(e.Message);
                if (e.InnerException == null || e.InnerException.GetType() != typeof(System.Threading.ThreadAbortException))
                    SystemClass.ShowMessageBox(e.Message + "\n\n" + e.StackTrace, "Error saving database");
                throw;
            }
            catch (Exception e)
            {
                SystemClass.ShowMessageBox(e.Message + "\n\n" + e.StackTrace, "Error saving database");
                throw;
            }
        }

        private string GenerateBackupFolderName(string name)
        {
            string FileName = Path.GetFileNameWithoutExtension(name);
            string Directory = Path.GetDirectoryName(name);
            // For "C:\cases\a.pda" this gives "C:\cases\a(Backup)". While that name exists as a
            // folder or a file, "_1", "_2" and so on are appended until a free name is found.
            string folder = Directory + Path.DirectorySeparatorChar+FileName + "(Backup)";

            string NewFolder = folder;
            int unique = 0;
            while (System.IO.Directory.Exists(NewFolder) || File.Exists(NewFolder))
            {
                unique++;
                NewFolder = folder + "_" + unique.ToString();
            }

            // A trailing separator is added so callers can append file names directly.
            NewFolder = NewFolder + Path.DirectorySeparatorChar;
            return NewFolder;
        }

        /// <summary>
        /// Save As.
        /// </summary>
        /// <param name="name"></param>
        public virtual string SaveAsObsolete(string name)
        {
            // Inside this method the local DOCUMENT hides the static field, so during a conversion
            // the backup copies the source-service file instead.
            string DOCUMENT = "";
            if (Common.Model.ConvertFromService != ServiceEnum.None)
                DOCUMENT = Model.ServiceToExt(Common.Model.ConvertFromService);
            else
                DOCUMENT = FastFormat1_2_1.DOCUMENT;
			
            string FileName = Path.GetFileNameWithoutExtension(name);
            // Repeated ".backup" endings are removed, so "a.backup.backup.pda" gives base "a". The
            // source files are then read under that shorter name.
            while (FileName.EndsWith(OBSOLETE))
                FileName = FileName.Substring(0, FileName.Length - OBSOLETE.Length);
            string folder = GenerateBackupFolderName(name);
            System.IO.Directory.CreateDirectory(folder);
            string Directory = folder;
            string SourceDirectory = Path.GetDirectoryName(name);
            SourceDirectory = (SourceDirectory == null || SourceDirectory == string.Empty) ? "" : SourceDirectory + Path.DirectorySeparatorChar;

            //clean-up files in destination obsolete folder, in case it was created by previous versioin of application with bugs.
            CleanObsolete(Directory, FileName, DOCUMENT);

            try
            {
                FileSystemUtils.RemoveReadOnlyFlag(SourceDirectory + FileName + DOCUMENT);
                // Copies are made without overwrite, so an existing target causes the catch block
                // to run.
                File.Copy(SourceDirectory + FileName + DOCUMENT, Directory + FileName + DOCUMENT);
                FileSystemUtils.RemoveReadOnlyFlag(SourceDirectory + FileName + VIEW);
                File.Copy(SourceDirectory + FileName + VIEW, Directory + FileName + VIEW);
                FileSystemUtils.RemoveReadOnlyFlag(SourceDirectory + FileName + DOCUMENT + MD5);
                File.Copy(SourceDirectory + FileName + DOCUMENT + MD5, Directory + FileName + DOCUMENT + MD5);
                FileSystemUtils.RemoveReadOnlyFlag(SourceDirectory + FileName + VERSION);
                File.Copy(SourceDirectory + FileName + VERSION, Directory + FileName + VERSION);
                Tracer.WriteLine("The files have been copied to the backup");
            }
            catch (Exception err)
            {
                Tracer.WriteLine("Backup creation failed.");
                Tracer.WriteLine(string.Format("Message : {0}. Stack trace : {1}", err.Message, err.StackTrace));
                // On failure the partial copies and the new folder are removed and the error is
                // rethrown. The source files are left where they are.
                CleanObsolete(Directory, FileName, DOCUMENT);
                DirectoryInfo currentDir = new DirectoryInfo(folder);
                currentDir.Delete(true);//Delete created directory;
                throw;
            }

            // The returned path points at the data file inside the backup folder; UnSaveObsolete
            // expects a path of this form.
            return Directory + FileName + DOCUMENT;
        }

        /// <summary>
        /// Try to remove all backup case files.
        /// Note that we shouldn't remove foreign files that may be present in the folder with backup files.
        /// </summary>
        /// <param name="path"></param>
        /// <param name="file"></param>
        /// <param name="ext"></param>
        private void CleanObsolete(string path, string file, string ext)
        {
            // Only these four names are removed. The ext parameter lets the caller pass the
            // extension of the service being converted from.
            if (File.Exists(path + file + ext))
                FileSystemUtils.ForceDeleteFile(path + file + ext);
            if (File.Exists(path + file + VIEW))
                FileSystemUtils.ForceDeleteFile(path + file + VIEW);
            if (File.Exists(path + file + ext + MD5))
                FileSystemUtils.ForceDeleteFile(path + file + ext + MD5);
            if (File.Exists(path + file + VERSION))
                FileSystemUtils.ForceDeleteFile(path + file + VERSION);
        }

        /// <summary>
        /// Move latest succesfull save to backup folder.
        /// </summary>
        /// <param name="name"></param>
        public virtual void UnSaveObsolete(string name)
        {
            // Here name is a file inside a backup folder, and its parent folder is where the
            // database is restored. For example, "C:\cases\a(Backup)\a.pda" restores into
            // "C:\cases\".
            string path = Path.GetDirectoryName(name);
            path = (path == null || path == string.Empty) ? "" : path + Path.DirectorySeparatorChar;
            DirectoryInfo dirInfo = new DirectoryInfo(path);
            DirectoryInfo dirInfoParent = dirInfo.Parent;
            string PathParent = dirInfoParent.FullName;
            string separatorChar = new string(Path.DirectorySeparatorChar, 1);
            if (!PathParent.EndsWith(separatorChar))
                PathParent += separatorChar;
            string file = Path.GetFileNameWithoutExtension(name);

            try
            {
                // A failure to delete the current files is only traced. The copies below still
                // overwrite whatever remains.
                TryDeleteAllFiles(PathParent + file);
            }
            catch (Exception e)
            {
                Tracer.WriteLine("Case removing has failed");
                Tracer.WriteLine(e.Message);
                Tracer.WriteLine(e.StackTrace);
            }
            // The data extension is taken from name itself, not from DOCUMENT.
            string ext = Path.GetExtension(name);
            File.Copy(path + file + ext, PathParent + file + ext, true);
            File.Copy(path + file + VIEW, PathParent + file + VIEW, true);
            File.Copy(path + file + ext + MD5, PathParent + file + ext + MD5, true);
            File.Copy(path + file + VERSION, PathParent + file + VERSION, true);
            File.Delete(path + file + ext);
            File.Delete(path + file + VIEW);
            File.Delete(path + file + ext + MD5);
            File.Delete(path + file + VERSION);
            // Directory.Delete without recursion throws if anything besides the four deleted files
            // is still in the backup folder.
            Directory.Delete(path);//delete backup folder.
        }

        /// <summary>
        /// Unsave all data and closed all.
        /// </summary>
        public virtual void Rollback()
        {
        }

        /// <summary>
        /// Cleanup the files.
        /// </summary>
        /// <param name="name"></param>
        public virtual void Cleanup(string name)
        {
            // Removes the same six files that DeleteFiles removes.
            DeleteFiles(name);
        }

        /// <summary>
        /// copy data form old database file to new database file.
        /// </summary>
        /// <param name="oldName"></param>
        /// <param name="newName"></param>
        public void SaveAs(string oldName, string newName)
        {
            try
            {
                // A name with no directory, so the temporary files are created in the current
                // working directory.
                string tempName = "tempFastFormat1_2_1";
                // The files on disk are copied before saving. Afterwards oldName gets its pre-save
                // files back, and newName takes over the saved ones.
                Copy(oldName, tempName);
                Save(oldName);
                Common.Model.Close();//close the current database.
                // The saved files are moved to newName, and then the untouched copy is moved back
                // to oldName. The hash and storage files take part in neither move.
                Rename(oldName, newName);
                Rename(tempName, oldName);
                // Reopens through Common.Model, so the shared state then refers to newName.
                Common.Model.Open(newName);
            }
            catch (Exception e)
            {
                throw e;
            }
        }
        #endregion
    }
}
