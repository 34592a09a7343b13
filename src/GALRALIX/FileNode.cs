using System;
using System.IO;

using Model.Data;

namespace GALRALIX
{
	/// <summary>
	/// Класс абстракции над реальным представлением файла на диске.
	/// Инкапсулирует в себе функционал работы с потоком, а также
	/// методы для создания экземпляров объекта, представляющего файл
	/// и для создания экземпляров объектов, представляющих дерево файлов.
	/// </summary>
	public class FileNode
	{
		/// <summary>
		/// Путь к файлу
		/// </summary>
		private string path_ = string.Empty;
		/// <summary>
		/// Ссылка на объект, непосредственно предоставляющий доступ к файлу
		/// </summary>
		private Stream innerStream_ = Stream.Null;
		/// <summary>
		/// Аттрибуты файла
		/// </summary>
		private FileAttributes fileAttr_ = FileAttributes.Normal;
		/// <summary>
		/// Ссылка на объект, который непосредственно содержит файл
		/// </summary>
		private object nodeEntity_;

		/// <summary>
		/// Конструктор. Равносилен методу CreateFileNodeAsFile.
		/// </summary>
		/// <param name="nodePath"></param>
		/// <param name="nodeEntity"></param>
		/// <param name="fileAttr"></param>
		private FileNode(string nodePath, object nodeEntity, FileAttributes fileAttr)
		{
			path_ = nodePath;
			nodeEntity_ = nodeEntity;
			fileAttr_ = fileAttr;
		}

		/// <summary>
		/// Создает параметров объект FileNode, представляющий файл
		/// </summary>
		/// <param name="nodePath">Путь к файлу</param>
		/// <param name="nodeEntity">Хранящий файл объект (CELL или BINARY)</param>
		/// <returns>Созданный объект FileNode</returns>
		public static FileNode CreateFileNodeAsFile(string nodePath, object nodeEntity)
		{
			return new FileNode(nodePath, nodeEntity, FileAttributes.Normal);
		}

		/// <summary>
		/// Создает объект FileNode, представляющий дерево файлов
		/// </summary>
		/// <param name="nodePath">Путь к файлу</param>
		/// <param name="nodeEntity">Хранящий файл объект (CELL или BINARY)</param>
		/// <returns>Созданный объект FileNode</returns>
		public static FileNode CreateFileNodeAsFolder(string nodePath, object nodeEntity)
		{
			return new FileNode(nodePath, nodeEntity, FileAttributes.Directory);
		}

		/// <summary>
		/// Путь к файлу
		/// </summary>
		public string Path
		{
			get
			{
				return path_;
			}
		}

		/// <summary>
		/// Ссылка на поток
		/// </summary>
		public Stream Stream
		{
			get
			{
				// The stream is opened lazily on first access and kept until Close; a null entity
				// keeps returning Stream.Null and retries on every access.
				if (innerStream_ == Stream.Null)
				{
					innerStream_ = GetStream();
				}

				return innerStream_;
			}
		}

		/// <summary>
		/// Размер файла в байтах
		/// </summary>
		public long Length
		{
			get
			{
				long length = 0;
				Stream st = Stream.Null;

				try
				{
					// Length opens a separate stream just to read its size, so it does not disturb
					// the cached stream used by Stream.
					st = GetStream();
					length = st.Length;
				}
				finally
				{
					// close inner stream
					if ((st != Stream.Null) && !(nodeEntity_ is Stream))
					{
						st.Close();
						st = Stream.Null;
					}
				}

				return length;
			}
		}

		/// <summary>
		/// Является ли файл представлением дерева файлов.
		/// </summary>
		public bool IsFolder
		{
			get
			{
				return fileAttr_ == FileAttributes.Directory;
			}
		}

		/// <summary>
		/// Открывает файл для чтения, используя при этом свойство Stream
		/// </summary>
		public void Open()
		{
			// Any stream already held is replaced without being closed, so callers should pair
			// Open with Close.
			innerStream_ = GetStream();
		}

		/// <summary>
		/// Закрывает поток после чтения файла
		/// </summary>
		public void Close()
		{
			// Resetting to Stream.Null lets the Stream property reopen a fresh stream on next
			// access.
			if ((innerStream_ != Stream.Null) && !(nodeEntity_ is Stream))
			{
				innerStream_.Close();
				innerStream_ = Stream.Null;
			}
		}

		/// <summary>
		/// Возвращает поток чтения из файла
		/// </summary>
		/// <returns></returns>
		private Stream GetStream()
		{
			AbstractItemModel model = nodeEntity_ as AbstractItemModel;
			if (model != null)
			{
				if (model is Cell)
				{
					return (model as Cell).ToStream();
				}
				else if (model is Binary)
				{
					return (model as Binary).ToStream();
				}

				// Any model type other than Cell or Binary throws here rather than falling back to
				// an empty stream.
				throw new NotImplementedException();
			}

			Stream stream = nodeEntity_ as Stream;
			if (stream != null)
			{
				return stream;
			}

			// An entity that is neither a model nor a stream yields an empty stream, so Length
			// reports 0.
			return Stream.Null;
		}
	}
}
