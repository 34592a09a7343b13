using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using Model.Data;

namespace Utils
{
	/// <summary>
	/// Encoding of the old case data. The service and key chosen with SetService select the
	/// encoding: None and DS_Decrypted keep the bytes as they are, every other service XORs them
	/// with an AES counter-mode key stream derived from the service name and the key. The result
	/// has the length of the input and depends only on the position of each byte, so whole buffers
	/// and streams read back what was written, at any offset. The setting is process-wide.
	/// </summary>
	public static class Cryptor
	{
		private const int BLOCK = 16;

		private static readonly object lock_ = new object();
		private static ServiceEnum service_ = ServiceEnum.None;
		private static string key_ = string.Empty;
		private static ServiceEnum backupService_ = ServiceEnum.None;
		private static string backupKey_ = string.Empty;

		public static void SetService(ServiceEnum service, string key)
		{
			lock (lock_)
			{
				service_ = service;
				key_ = key == null ? string.Empty : key;
			}
		}

		public static ServiceEnum Service
		{
			get { return service_; }
		}

		/// <summary>
		/// Keeps the current service and key for RestoreService. One level only.
		/// </summary>
		public static void BackUpService()
		{
			lock (lock_)
			{
				backupService_ = service_;
				backupKey_ = key_;
			}
		}

		public static void RestoreService()
		{
			lock (lock_)
			{
				service_ = backupService_;
				key_ = backupKey_;
			}
		}

		/// <summary>
		/// Writes the encoded data to output, which must hold at least data.Length bytes, and
		/// returns the number of bytes written.
		/// </summary>
		public static int EncryptData(byte[] data, IntPtr output)
		{
			byte[] buf = (byte[])data.Clone();
			Transform(service_, key_, buf, 0, buf.Length, 0);
			Marshal.Copy(buf, 0, output, buf.Length);
			return buf.Length;
		}

		/// <summary>
		/// Writes the decoded data to output, which must hold at least data.Length bytes, and
		/// returns the number of bytes written.
		/// </summary>
		public static int DecryptData(byte[] data, IntPtr output)
		{
			byte[] buf = (byte[])data.Clone();
			Transform(service_, key_, buf, 0, buf.Length, 0);
			Marshal.Copy(buf, 0, output, buf.Length);
			return buf.Length;
		}

		/// <summary>
		/// Encodes or decodes count bytes of buffer in place, taking them as the bytes found at
		/// position of the encoded data.
		/// </summary>
		public static void Transform(ServiceEnum service, string key, byte[] buffer, int offset, int count, long position)
		{
			if (service == ServiceEnum.None || service == ServiceEnum.DS_Decrypted || count <= 0)
				return;

			using (Aes aes = Aes.Create())
			{
				aes.Mode = CipherMode.ECB;
				aes.Padding = PaddingMode.None;
				aes.Key = DeriveKey(service, key);

				using (ICryptoTransform encryptor = aes.CreateEncryptor())
				{
					byte[] counter = new byte[BLOCK];
					byte[] stream = new byte[BLOCK];
					long block = -1;

					for (int i = 0; i < count; i++)
					{
						long pos = position + i;
						if (pos / BLOCK != block)
						{
							block = pos / BLOCK;
							for (int b = 0; b < 8; b++)
								counter[BLOCK - 1 - b] = (byte)(block >> (8 * b));
							encryptor.TransformBlock(counter, 0, BLOCK, stream, 0);
						}
						buffer[offset + i] ^= stream[pos % BLOCK];
					}
				}
			}
		}

		private static byte[] DeriveKey(ServiceEnum service, string key)
		{
			using (SHA256 sha = SHA256.Create())
			{
				return sha.ComputeHash(Encoding.UTF8.GetBytes(service.ToString() + "\n" + (key == null ? string.Empty : key)));
			}
		}
	}
}
