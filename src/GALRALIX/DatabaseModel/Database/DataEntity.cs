using System;
using System.Xml.Serialization;

namespace GALRALIX.DatabaseModel.Database
{
	/// <summary>
	/// Data of a node: a single value, a grid or the case info. Ids are unique in the process.
	/// </summary>
	[XmlInclude(typeof(Value))]
	[XmlInclude(typeof(GridValue))]
	[XmlInclude(typeof(CaseInfo))]
	public class DataEntity : ICloneable
	{
		private static int nextId_ = 1;

		public int id;

		/// <summary>
		/// Owner: the node of a node's data, the grid of a row, the column of a grid cell.
		/// </summary>
		[XmlIgnore]
		public object parent;

		public DataEntity()
		{
			id = NextId();
		}

		internal static int NextId()
		{
			lock (typeof(DataEntity))
			{
				return nextId_++;
			}
		}

		/// <summary>
		/// Copies the base fields onto the target; its own id is kept.
		/// </summary>
		protected void CopyTo(ref DataEntity entity)
		{
			entity.parent = this.parent;
		}

		public virtual object Clone()
		{
			DataEntity entity = new DataEntity();
			CopyTo(ref entity);
			return entity;
		}
	}
}
