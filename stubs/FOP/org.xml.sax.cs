// Stand-in for org.xml.sax as IKVM exposed it to PDFReport (FOP under IKVM, not available here):
// an input source naming the stream it reads from.
namespace org.xml.sax
{
	public class InputSource
	{
		private java.io.InputStream byteStream_;

		public InputSource(java.io.InputStream byteStream)
		{
			byteStream_ = byteStream;
		}

		public java.io.InputStream getByteStream()
		{
			return byteStream_;
		}
	}
}
