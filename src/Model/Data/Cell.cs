/*
 * Holds one typed value as a raw byte array and converts it on request to text, RTF, numbers,
 * dates, images or streams, picking the decoding by the cell's DataType. SetData fills the array
 * with a zero-terminated UTF-16 string. The typed readers throw InvalidCastException when the
 * DataType does not match. CompareTo, Equals and GetHashCode order and pair cells by their decoded
 * values or by their bytes. Cells are leaves, so the child members report none or throw. Dispose
 * and the finalizer drop the byte array, after which ToString returns an empty string.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Foundation;
using Model.Data.Utils;

namespace Model.Data
{
	public abstract class Cell : AbstractItemModel, IComparable, IDisposable
	{
		protected byte [] data_;
			
		
		public Cell(DataType type) : base(null, Meaning.Undefined, ModelType.Cell, type)
		{
			SetIncrementalMode(false);
		}

		/// <summary>
		/// Dispose suppresses finalization, so a cell that was disposed explicitly never reaches
		/// this finalizer.
		/// </summary>
		~Cell()
		{
			Dispose();
		}
		
		public override int SubItemsCount 
		{
			get { throw new NotSupportedException("Cell does not have any children."); }
		}

		public override bool CanFetchMore()
		{
    			return false;
		}
			
		public override void FetchMore(out AbstractItemModel model)
		{
			model = null;
			throw new NotSupportedException("Cell does not have any children.");
  		}
		
		/// <summary>
		/// Null data gives an empty string. Each other type is decoded through its own reader,
		/// while Image and any unlisted type yield fixed labels instead of their bytes.
		/// </summary>
		public override string ToString()
        {
			if(data_ == null) 
			{
				return String.Empty;
			}
			if(DataType == DataType.Text || 
			   DataType == DataType.MailText)
			{
				return ModelUtils.ConvertToUnicode(data_);
			} 
			else if(DataType == DataType.RtfText) 
			{
				return RtfConverter.GetTextFromRTF(ModelUtils.ConvertToUnicode(data_));                       
			}
			else if(DataType == DataType.Integer) 
			{
				return Convert.ToString(ToInt32());
			}
			else if(DataType == DataType.Double) 
			{
				return Convert.ToString(ToDouble());
			}
			else if(DataType == DataType.DateTime) 
			{
				return ToDateTime().ToString();
			}
			else if(DataType == DataType.Image) 
			{
				return "Image";
			}
			return "Binary data";
		}
		
		
		public string	ToStringRTF()
		{
			if(data_ == null) 
			{
				return String.Empty;
			}
			
			if(DataType == DataType.RtfText) 
			{
				return RtfConverter.FixRTFText(ModelUtils.ConvertToUnicode(data_));                       
			}

			throw new InvalidCastException();
		}

		public Stream	ToStream()
		{
			return new MemoryStream(data_);
		}
		
		public byte[]	ToArray()
		{
			return data_;
		}
		
		public Image	ToImage()
		{
			if(data_ != null && 
			   DataType == DataType.Image) 
			{
				// the stream must stay open for the lifetime of the image
				MemoryStream strm = new MemoryStream(data_);
				return Image.FromStream(strm);
			}
			throw new InvalidCastException();
		}
		
		public int	ToInt32()
		{
			if(data_ != null && 
			   DataType == DataType.Integer) 
			{
				// Reads the first four bytes in machine byte order; any bytes after them are
				// ignored.
				return BitConverter.ToInt32(data_, 0);
			}
			throw new InvalidCastException();
		}
		
		public double	ToDouble()
		{
			if(data_ != null && 
			   DataType == DataType.Double) 
			{
				return BitConverter.ToDouble(data_, 0);
			}
			throw new InvalidCastException();
		}
		
		public DateTimeDS ToDateTime()
		{
			if(data_ == null) 
			{
				// A missing value becomes a DateTimeDS flagged as null instead of an error, so
				// ToString and CompareTo still work on empty date cells.
				return new DateTimeDS(new DateTimeContainer() { isNull = 1 });
			}
			if(DataType == DataType.DateTime) 
			{
				// The bytes are copied to unmanaged memory so they can be read back as a
				// DateTimeContainer struct, and the buffer is freed before returning.
				IntPtr buffer = Marshal.AllocHGlobal(data_.GetLength(0));
				Marshal.Copy(data_, 0, buffer, data_.GetLength(0));
				DateTimeContainer container = (DateTimeContainer) Marshal.PtrToStructure(buffer, typeof(DateTimeContainer));
				Marshal.FreeHGlobal(buffer);
				return new DateTimeDS(container);
			}
			throw new InvalidCastException();
		}
		
		public virtual void	SetData(string data)
		{
			// since there are 2 bytes per UNICODE char, append 2 bytes so
			// string is always zero terminated
			byte[] dataArray = Encoding.Unicode.GetBytes(data);
			// For "ab", GetBytes returns 4 bytes, so data_ gets 6 and the last 2 stay zero.
			data_ = new byte[dataArray.GetLength(0) + 2];
			Buffer.BlockCopy(dataArray, 0, data_, 0, dataArray.GetLength(0));
		}
		
		#region Comparison 
		
		public virtual int CompareTo(Object obj)
		{ 
			Cell aCell = obj as Cell;
			// This cell's type chooses the decoding for both sides. For Integer and Double the
			// other cell must share the type, or its reader throws InvalidCastException. Types
			// outside the switch compare as equal.
			switch(DataType)
			{
			case DataType.Text:
			case DataType.RtfText:
			case DataType.MailText:
				return ToString().CompareTo(aCell.ToString());
			case DataType.DateTime:
				return ToDateTime().CompareTo(aCell.ToDateTime());
			case DataType.Integer:
				return ToInt32() - aCell.ToInt32();
			case DataType.Double:
				return ToDouble().CompareTo(aCell.ToDouble());
			default: 
				return 0;
			};
		}
		
		/// <summary>
		/// Cells are equal when they hold the same type and the same bytes, wherever they are kept
		/// (the comparer pairs the rows of two cases' tables by this).
		/// </summary>
		public override bool Equals(object obj)
		{
			Cell aCell = obj as Cell;
			if (aCell == null || aCell.DataType != DataType)
				return false;
			if (data_ == null || aCell.data_ == null)
				return data_ == aCell.data_;
			if (data_.Length != aCell.data_.Length)
				return false;
			for (int i = 0; i < data_.Length; i++)
			{
				if (data_[i] != aCell.data_[i])
					return false;
			}
			return true;
		}

		public override int GetHashCode()
		{
			// Only the type and the length are hashed, so cells that are equal under Equals always
			// hash the same. Two 4-byte Integer cells with different values therefore get the same
			// hash.
			return (int)DataType ^ (data_ == null ? 0 : data_.Length);
		}

		#endregion
		
		#region IDisposable implementation
		public void Dispose()
		{
			// Clearing the array makes later reads behave as for an empty cell, and
			// SuppressFinalize stops the finalizer from running afterwards.
			data_ = null;
			GC.SuppressFinalize(this);
		}
		#endregion
	}
}
