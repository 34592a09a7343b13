// Stand-in for java.io as IKVM exposed it to PDFReport (FOP 0.20 under IKVM, not available here):
// file streams that only carry their file path on to org.apache.fop.apps.Driver, which hands the
// work to Debian's `fop` command.
namespace java.io
{
	public class InputStream
	{
		private string path_;

		protected InputStream(string path)
		{
			path_ = path;
		}

		internal string Path
		{
			get { return path_; }
		}

		public virtual void close()
		{
		}
	}

	public class OutputStream
	{
		private string path_;

		protected OutputStream(string path)
		{
			path_ = path;
		}

		internal string Path
		{
			get { return path_; }
		}

		public virtual void close()
		{
		}
	}

	/// <summary>
	/// Fails at once, as Java does, when the file cannot be read.
	/// </summary>
	public class FileInputStream : InputStream
	{
		public FileInputStream(string name)
			: base(name)
		{
			if (!System.IO.File.Exists(name))
			{
				throw new System.IO.FileNotFoundException("File not found: " + name, name);
			}
		}
	}

	/// <summary>
	/// Creates (or empties) the file at once, as Java does; the content is written by the renderer.
	/// </summary>
	public class FileOutputStream : OutputStream
	{
		public FileOutputStream(string name)
			: base(name)
		{
			System.IO.File.Create(name).Close();
		}
	}
}
