// Stand-in for org.apache.fop (FOP 0.20 under IKVM, not available here): the configuration reader
// and the driver PDFReport calls. Rendering is handed on to Debian's `fop` command
// (fop -c <config> -fo <input.fo> -pdf <output.pdf>), which writes a real PDF.
using System;
using System.Diagnostics;
using System.Xml;

namespace org.apache.fop.apps
{
	public class FOPException : Exception
	{
		public FOPException(string message)
			: base(message)
		{
		}
	}

	public class Driver
	{
		public const int RENDER_PDF = 1;

		/// <summary>
		/// Debian's FOP command line.
		/// </summary>
		private const string fopCommand_ = "fop";

		private org.xml.sax.InputSource source_;
		private java.io.OutputStream output_;
		private int renderer_ = RENDER_PDF;

		public Driver(org.xml.sax.InputSource source, java.io.OutputStream output)
		{
			source_ = source;
			output_ = output;
		}

		public void setRenderer(int renderer)
		{
			if (renderer != RENDER_PDF)
			{
				throw new FOPException("Only the PDF renderer is available");
			}
			renderer_ = renderer;
		}

		/// <summary>
		/// Renders the formatting objects to PDF with the configuration the last
		/// ConfigurationReader started; fop's messages become the exception text on failure.
		/// </summary>
		public void run()
		{
			string command = fopCommand_;

			string arguments = string.Empty;
			string configPath = org.apache.fop.configuration.Configuration.UserConfigPath;
			if (!string.IsNullOrEmpty(configPath))
			{
				arguments = "-c " + Quote(configPath) + " ";
			}
			arguments += "-fo " + Quote(source_.getByteStream().Path) + " -pdf " + Quote(output_.Path);

			ProcessStartInfo info = new ProcessStartInfo(command, arguments);
			info.UseShellExecute = false;
			info.CreateNoWindow = true;
			info.RedirectStandardOutput = true;
			info.RedirectStandardError = true;

			Process process;
			try
			{
				process = Process.Start(info);
			}
			catch (Exception ex)
			{
				throw new FOPException("Cannot start " + command + ": " + ex.Message);
			}
			using (process)
			{
				process.StandardOutput.ReadToEndAsync();
				string errors = process.StandardError.ReadToEnd();
				process.WaitForExit();
				if (process.ExitCode != 0)
				{
					throw new FOPException(command + " failed (" + process.ExitCode + "): " + errors);
				}
			}
		}

		private static string Quote(string path)
		{
			return "\"" + path.Replace("\"", "\\\"") + "\"";
		}
	}
}

namespace org.apache.fop.configuration
{
	/// <summary>
	/// FOP keeps one configuration for the process; the reader sets it.
	/// </summary>
	public class Configuration
	{
		private static string userConfigPath_;

		public static string UserConfigPath
		{
			get { return userConfigPath_; }
			internal set { userConfigPath_ = value; }
		}
	}

	public class ConfigurationReader
	{
		private org.xml.sax.InputSource source_;

		public ConfigurationReader(org.xml.sax.InputSource source)
		{
			source_ = source;
		}

		/// <summary>
		/// Checks that the configuration is well-formed XML and makes it the one FOP renders with.
		/// </summary>
		public void start()
		{
			string path = source_.getByteStream().Path;
			try
			{
				XmlDocument document = new XmlDocument();
				document.XmlResolver = null;
				document.Load(path);
			}
			catch (XmlException ex)
			{
				throw new org.apache.fop.apps.FOPException("Bad configuration " + path + ": " + ex.Message);
			}
			Configuration.UserConfigPath = path;
		}
	}
}
