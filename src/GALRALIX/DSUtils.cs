using System;
using System.IO;
using System.Text;
using System.Collections.Generic;

using System.Windows.Forms;

using Model.Data;
using Utils;

namespace GALRALIX
{		
	internal class DSUtils
	{
        #region CorrectFileName

        /// <summary>
        /// Replaces invalid path characters and the file-name-unsafe characters listed below with
        /// '_'. Appends '1' to "nul", "con" and the empty name in any case, so "CON" becomes "CON1"
        /// and "" becomes "1".
        /// </summary>
        public static string CorrectFileName(string fileName)
        {
            char[] invChars = Path.GetInvalidPathChars();

			string newName = fileName;

			foreach (char invalidChar in invChars)
			{
				newName = newName.Replace(invalidChar, '_');
			}

			newName = newName.Replace(':', '_').Replace('/', '_').Replace('\\', '_').
				Replace('!', '_').Replace('?', '_').Replace('*', '_').Replace('\n', '_').
				Replace('\r', '_').Replace('<', '_').Replace('>', '_').Replace('|', '_');

			#region nul - reserved file name
			if (newName.ToLower() == "nul" || newName.ToLower() == "con" || newName.ToLower() == "")
			{
				newName = newName + '1';
			}
			#endregion

			return newName;
        }

        #endregion

        #region CorrectNameLength

		/// <summary>
		/// Precondition: the path must be shorter than 259 characters. Otherwise the computed
		/// length is negative and Substring throws.
		/// </summary>
		public static string CorrectNameLength(string name, string path)
		{
            int MaxLength = CalculateLimitedNameLength(name, path);

			string newName = name.Substring(0, MaxLength);

			return newName;
		}

        private static int CalculateLimitedNameLength(string name, string path)
        {
            // 259 minus the path minus one separator. Example: a path of 100 characters and a name
            // of 300 give min(300, 158, 247) = 158. Since 158 differs from 300, the result is 158
            // / 2 + 1 = 80. A name that already fits keeps its full length.
            int fullLength = 259 - path.Length - 1;

            int pathLimitedNameLength = Math.Min(name.Length, fullLength);

            int newNameLength = Math.Min(pathLimitedNameLength, 247);

            if (name.Length != newNameLength)
            {
                newNameLength = (newNameLength / 2) + 1;
            }

            return newNameLength;
        }
		
        #endregion
	
		#region Directories & Files name auto-increment
		
		/// <summary>
		/// Returns the name unchanged if the folder does not exist. Otherwise it tries "name(1)",
		/// "name(2)", and so on, and returns the first name that is free.
		/// </summary>
		private static string DoDirectoryNameAutoIncrement(string name, string directory)
		{
			string fullname = directory + Path.DirectorySeparatorChar + name;

			DirectoryInfo dir = new DirectoryInfo(fullname);
			
			if (dir.Exists)
			{
				int i = 0;

				while (dir.Exists)
				{
					i++;

					dir = new DirectoryInfo(directory + Path.DirectorySeparatorChar + name + "(" + i + ")");
				}

				name = name + "(" + i + ")";
			}

			return name;
		}

		/// <summary>
		/// Works like the folder version, but the counter goes before the extension, e.g. "a.txt"
		/// becomes "a(1).txt".
		/// </summary>
		private static string DoFileNameAutoIncrement(string name, string directory, string extension)
		{
			FileInfo file = new FileInfo(directory + Path.DirectorySeparatorChar + name + extension);
			
			if (file.Exists)
			{
				int i = 0;
				
				while (file.Exists)
				{
					i++;

					file = new FileInfo(directory + Path.DirectorySeparatorChar + name + "(" + i + ")" + extension);
				}

				name = name + "(" + i + ")";
			}

			return name;
		}

        private static string GetFileNameWithoutExtension_And_ReplaceUnicodeNames(string fullname, bool replaceUnicodeNames)
        {
            // The UTF-8 byte count equals the character count only when every character is ASCII.
            // Otherwise the result is "_" or, when Unicode names are kept, the name with its
            // extension stripped.
            int byteCount = Encoding.UTF8.GetByteCount(fullname);

            string name = string.Empty;
            
            if (byteCount == fullname.Length)
            {
                name = Path.GetFileNameWithoutExtension(fullname);
            }
            else
            {
                name = replaceUnicodeNames ? "_" : Path.GetFileNameWithoutExtension(fullname);
            }

            return name;
        }

		#endregion

		#region Create unique item name

        /// <summary>
        /// Method creates unique directory name. It corrects name, corrects name length and if directory alread exists
        /// method will add number to the name. Eg: if folder "C:/Exported/Folder/1" already exists it will create 
        /// "C:/Exported/Folder/1(1)".
        /// </summary>
		public static string CreateUniqueDirName(TreeItem node, string directory)
		{
            string name = node.GetPath().FullBaseName;

            string uniqueDirName = CreateUniqueDirName(name, directory);

			return uniqueDirName;
		}

        /// <summary>
        /// Method creates unique directory name. It corrects name, corrects name length and if directory alread exists
        /// method will add number to the name. Eg: if folder "C:/Exported/Folder/1" already exists it will create 
        /// "C:/Exported/Folder/1(1)".
        /// </summary>
        public static string CreateUniqueDirName(string name, string directory)
        {
            name = CorrectFileName(name);

            name = CorrectNameLength(name, directory);

            string uniqueName = DoDirectoryNameAutoIncrement(name, directory);

            return uniqueName;
        }

        /// <summary>
        /// Method creates unique file name. It corrects name, corrects name length and if file alread exists
        /// method will add number to the name. Eg: if file "C:/Exported/Folder/1.txt" already exists it will create 
        /// "C:/Exported/Folder/1(1).txt".
        /// </summary>
        public static string CreateUniqueFileName(TreeItem node, string directory, bool replaceUnicodeNames)
        {
            return CreateUniqueFileName(node, directory, "", replaceUnicodeNames);
        }

        /// <summary>
        /// Method creates unique file name. It corrects name, corrects name length and if file alread exists
        /// method will add number to the name. Eg: if file "C:/Exported/Folder/1.txt" already exists it will create 
        /// "C:/Exported/Folder/1(1).txt".
        /// </summary>
        public static string CreateUniqueFileName(TreeItem node, string directory, string ext, bool replaceUnicodeNames)
        {
            string name = node.GetPath().FullBaseName;

            string uniqueFileName = CreateUniqueFileName(name, directory, ext, replaceUnicodeNames);

            return uniqueFileName;
        }

        /// <summary>
        /// Method creates unique file name. It corrects name, corrects name length and if file alread exists
        /// method will add number to the name. Eg: if file "C:/Exported/Folder/1.txt" already exists it will create 
        /// "C:/Exported/Folder/1(1).txt".
        /// </summary>
        public static string CreateUniqueFileName(string fileName, string directory, string ext, bool replaceUnicodeNames)
        {
            string name = CorrectFileName(fileName);

            name = CorrectNameLength(name, directory);

            string fileNameWithoutExt = GetFileNameWithoutExtension_And_ReplaceUnicodeNames(name, replaceUnicodeNames);

            // The extension already in the name comes first, followed by the requested one. For
            // example, "log.txt" with ext ".bak" gives ".txt.bak".
            string extension = Path.GetExtension(name) + ext;

            fileNameWithoutExt = DoFileNameAutoIncrement(fileNameWithoutExt, directory, extension);

            string uniqueName = fileNameWithoutExt + extension;

            // The name is trimmed a second time because the counter suffix and extension can push
            // it past the limit.
            uniqueName = CorrectNameLength(uniqueName, directory);

            return uniqueName;
        }

		#endregion

		#region Char Array (Signature)
		
		/// <summary>
		/// Makes bytes printable. Bytes below 32 or above 127 become '.', and 127 itself is kept.
		/// The output has the same length as the input.
		/// </summary>
		public static byte[] ConvertByte(byte[] source)
		{
			List<byte> result = new List<byte>();

			for (int i = 0; i < source.Length; i++)
			{
				if ((source[i] < 32) || (source[i] > 127))
				{
					result.Add((byte)'.');
				}
				else
				{
					result.Add(source[i]);
				}
			}

			return result.ToArray();
		}

		#endregion

		#region ValidatePinPuk

        public static bool ValidatePinInput(TextBox editControl, ErrorProvider errorProviderPinPuk, string lengthErrorMessage, string formatErrorMessage)
        {
            return ValidatePinPukInput(editControl, PinPukValidChecker.Validation.Pin, errorProviderPinPuk, lengthErrorMessage, formatErrorMessage);
        }

        public static bool ValidatePukInput(TextBox editControl, ErrorProvider errorProviderPinPuk, string lengthErrorMessage, string formatErrorMessage)
        {
            return ValidatePinPukInput(editControl, PinPukValidChecker.Validation.Puk, errorProviderPinPuk, lengthErrorMessage, formatErrorMessage);
        }
        
        /// <summary>
        /// The format is checked first. The length is checked only when the format is valid. NONE
        /// clears the error but still returns false, so the input is not accepted.
        /// </summary>
        private static bool ValidatePinPukInput(TextBox editControl, PinPukValidChecker.Validation valType, ErrorProvider errorProviderPinPuk, string lengthErrorMessage, string formatErrorMessage)
        {
            bool res = false;

            if (!PinPukValidChecker.FormatIsValid(editControl.Text))
            {
                errorProviderPinPuk.SetError(editControl, formatErrorMessage);
                res = false;
            }
            else
            {
                PinPukValidChecker.Status status;

                status = PinPukValidChecker.PinPukLengthValidation(valType, editControl.Text);

                switch (status)
                {
                    case PinPukValidChecker.Status.NONE:
                        errorProviderPinPuk.SetError(editControl, string.Empty);
                        res = false;
                        break;
                    case PinPukValidChecker.Status.VALID:
                        errorProviderPinPuk.SetError(editControl, string.Empty);
                        res = true;
                        break;
                    case PinPukValidChecker.Status.INVALID:
                        errorProviderPinPuk.SetError(editControl, lengthErrorMessage);
                        res = false;
                        break;
                    default:
                        break;
                }
            }
            return res;
        }

		/// <summary>
		/// Validates both boxes through one error provider. Each control keeps its own error text,
		/// and both boolean results are discarded.
		/// </summary>
		public static void ValidatePinPukInput(TextBox editPin,TextBox editPuk,ErrorProvider errorProviderPinPuk, string lengthErrorMessage, string formatErrorMessage)
		{
            ValidatePinInput(editPin, errorProviderPinPuk, lengthErrorMessage, formatErrorMessage);
            ValidatePukInput(editPuk, errorProviderPinPuk, lengthErrorMessage, formatErrorMessage);
		}
		#endregion

	}

	/// <summary>
	/// Holds the image's current rotation together with its width and height.
	/// </summary>
	public struct ImageState
	{
		public RotatePosition CurrentRotate;
		public int Width;
		public int Height;

		public ImageState(RotatePosition currentRotate, int width, int height)
		{
			CurrentRotate = currentRotate;
			Width = width;
			Height = height;
		}
	}
}
