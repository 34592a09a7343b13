namespace SessionsWrapper
{
	/// <summary>
	/// A stream that native code can read: the handle of its native side.
	/// </summary>
	public interface IStream
	{
		System.IntPtr NativeStream { get; }
	}
}
