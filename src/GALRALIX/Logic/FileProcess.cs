/*
 * Writes a stream's contents to a file and asks the operating system to open it with its
 * associated program. If starting that program fails, it falls back to the Windows "Open with"
 * dialog.
 */
using System;
using System.Diagnostics;
using System.IO;
using Utils;

namespace GALRALIX.Logic
{
	public class FileProcess
	{
		public FileProcess()
		{

		}

		/// <summary>
		/// FileMode.Create overwrites any existing file. Any failure while copying or opening is
		/// swallowed, so the caller gets no signal that the file was not opened.
		/// </summary>
		public static void OpenFile(string fileName, Stream stream)
		{
			try
			{
				FileStream file = new FileStream(fileName,  FileMode.Create, FileAccess.Write);

				Utils.Utils.Copy(stream, file);
				
				file.Close();

				OpenFile(fileName);
				
			}
			catch(Exception)
			{
			}
		}

		public static void OpenFile(string fileName)
		{
			Process process = new Process();

			try
			{
				process.StartInfo.FileName      = fileName;
				process.StartInfo.Verb          = "Open";
				// Mono's shell start runs only programs: elsewhere the desktop's opener shows the document.
				if (Environment.OSVersion.Platform != PlatformID.Win32NT)
				{
					process.StartInfo.FileName  = "xdg-open";
					process.StartInfo.Arguments = "\"" + fileName + "\"";
				}
				process.Start();
			}
			catch
			{
				// Reached when the first start attempt throws. An exception here is not caught in
				// this method and passes to the caller.
				process.StartInfo.FileName      = "RUNDLL32.EXE";
				process.StartInfo.Arguments     = "shell32.dll, OpenAs_RunDLL " + fileName;
				process.StartInfo.Verb          = "Open";
				process.Start();
			}		
		}

	}
}
