using System;

namespace GALRALIX.PluginManager
{
	/// <summary>
	/// The SetProperty entry every node callback table has first.
	/// </summary>
	public interface INodeCallbacks
	{
		IntPtr SetPropertyPointer { get; set; }
	}
}
