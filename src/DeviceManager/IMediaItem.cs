using IMAPI2.Interop;

namespace DeviceManager
{
	/// <summary>
	/// Something that can be put on a disc: it adds itself to the root of the disc's file system
	/// image; false when it cannot (for example its file is gone).
	/// </summary>
	public interface IMediaItem
	{
		bool AddToFileSystem(IFsiDirectoryItem rootItem);
	}
}
