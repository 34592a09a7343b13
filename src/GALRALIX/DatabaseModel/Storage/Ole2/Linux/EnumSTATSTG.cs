using GALRALIX.DatabaseModel.Storage.Ole2.Linux.Import.Marshallable;

namespace GALRALIX.DatabaseModel.Storage.Ole2.Linux
{
	/// <summary>
	/// Walks a list of element statistics taken from a storage when it was enumerated.
	/// </summary>
	public class EnumSTATSTG : IEnumSTATSTG
	{
		private Stat[] stats_;
		private int position_ = 0;

		public EnumSTATSTG()
		{
			stats_ = new Stat[0];
		}

		public EnumSTATSTG(Stat[] stats)
		{
			stats_ = stats;
		}

		public void Next(uint celt, out STATSTG rgelt, out int pceltFetched)
		{
			rgelt = new STATSTG();
			pceltFetched = 0;
			if (celt > 0 && position_ < stats_.Length)
			{
				rgelt = stats_[position_].STATSTG;
				position_++;
				pceltFetched = 1;
			}
		}

		public void Reset()
		{
			position_ = 0;
		}

		public void Close()
		{
		}
	}
}
