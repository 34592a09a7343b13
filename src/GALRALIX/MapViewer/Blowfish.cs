using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;

namespace GALRALIX.MapViewer
{
	/// <summary>
	/// Blowfish in ECB mode on 8-byte blocks with one key (BouncyCastle's engine does the
	/// cipher).
	/// </summary>
	public class Blowfish
	{
		public const int BlockSize = 8;

		private readonly BlowfishEngine encryptor_ = new BlowfishEngine();
		private readonly BlowfishEngine decryptor_ = new BlowfishEngine();

		public Blowfish(byte[] key)
		{
			encryptor_.Init(true, new KeyParameter(key));
			decryptor_.Init(false, new KeyParameter(key));
		}

		/// <summary>
		/// Encrypts count bytes (a multiple of the block size) in place.
		/// </summary>
		public void Encrypt(byte[] data, int offset, int count)
		{
			for (int i = offset; i + BlockSize <= offset + count; i += BlockSize)
			{
				encryptor_.ProcessBlock(data, i, data, i);
			}
		}

		/// <summary>
		/// Decrypts count bytes (a multiple of the block size) in place.
		/// </summary>
		public void Decrypt(byte[] data, int offset, int count)
		{
			for (int i = offset; i + BlockSize <= offset + count; i += BlockSize)
			{
				decryptor_.ProcessBlock(data, i, data, i);
			}
		}
	}
}
