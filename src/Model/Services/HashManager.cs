using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using Model.Data;

namespace Model.Services
{
	/// <summary>
	/// Digital sign of table data: Update feeds the bytes of the cells in row, then column
	/// order, Finalize ends the hash and gives it as hex text, SetDigitalSignGrid keeps it for a
	/// table, and ValidateDatabase checks every kept sign against the tables' current data.
	/// </summary>
	public abstract class HashManager
	{
		private HashAlgorithm hash_ = null;

		public void Update(IntPtr data, int length)
		{
			if (hash_ == null)
			{
				hash_ = SHA1.Create();
			}
			if (data == IntPtr.Zero || length <= 0)
			{
				return;
			}
			byte[] buffer = new byte[length];
			Marshal.Copy(data, buffer, 0, length);
			hash_.TransformBlock(buffer, 0, length, null, 0);
		}

		public void Update(byte[] data)
		{
			if (hash_ == null)
			{
				hash_ = SHA1.Create();
			}
			if (data != null && data.Length > 0)
			{
				hash_.TransformBlock(data, 0, data.Length, null, 0);
			}
		}

		/// <summary>
		/// Adds the last bytes (none for IntPtr.Zero) and ends the hash; the next Update begins
		/// a new one.
		/// </summary>
		public void Finalize(IntPtr data, int length, out string digitalSign)
		{
			Update(data, length);
			hash_.TransformFinalBlock(new byte[0], 0, 0);
			digitalSign = Hashes.BytesToString(hash_.Hash);
			hash_.Dispose();
			hash_ = null;
		}

		/// <summary>
		/// The sign of a table computed the same way as the converter does: every cell's bytes in
		/// row, then column order.
		/// </summary>
		public string ComputeDigitalSign(Table table)
		{
			using (HashAlgorithm hash = SHA1.Create())
			{
				foreach (AbstractItemModel item in table)
				{
					Row row = item as Row;
					foreach (Cell cell in row)
					{
						byte[] data = cell.ToArray();
						if (data != null && data.Length > 0)
						{
							hash.TransformBlock(data, 0, data.Length, null, 0);
						}
					}
				}
				hash.TransformFinalBlock(new byte[0], 0, 0);
				return Hashes.BytesToString(hash.Hash);
			}
		}

		public abstract void SetDigitalSignGrid(int tableID, string digitalSign);

		public abstract bool ValidateDatabase();
	}
}
