/*
 * Wraps a native port-autodetection library, which is driven by Start and Cancel and reports back
 * through two registered callbacks. SetCallbackProgress and SetCallbackDeviceFound wrap the static
 * Do...Marshal methods in delegates, store them in static fields and hand their function pointers
 * to the library. When the library calls back, those methods turn the native pointers into managed
 * strings or a DeviceInfo value and raise the public static events. The Set methods have to run
 * before the library has anything to call, and subscribers attach to the events to receive the
 * results.
 */
using System;
using System.Runtime.InteropServices;

namespace GALRALIX.Autodetect
{
	public class AutodetectDevice
	{
		#region External function

		[DllImport("PortAutodetect.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern void Start();

		[DllImport("PortAutodetect.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern void Cancel();

		[DllImport("PortAutodetect.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern void SetCallbackProgressUpdate(int callback);

		[DllImport("PortAutodetect.dll", CallingConvention=CallingConvention.Cdecl)]
		public static extern void SetCallbackDiveceFoundUpdate(int callback);
		#endregion

		#region Delegates And Events
		public static CallbackProgressMarshal CallbackProgressMarshalHandler;
		public static event CallbackProgress CallbackProgressHandler;

		public delegate void CallbackProgress(int parcent, string description, string topic, string detail);

		public static CallbackDeviceFoundMarshal CallbackDeviceMarshalFoundHandler;
		public static event CallbackDeviceFound CallbackDeviceFoundHandler;
		public delegate void CallbackDeviceFound(DeviceInfo deviceInfo);
		#endregion

		#region Callback functions
		/// <summary>
		/// The library calls this method. Each text pointer is read as a null-terminated string
		/// through PtrToStringAuto, and the managed event is raised only when at least one
		/// subscriber is attached.
		/// </summary>
		public static void DoCallbackProgressMarshal(int percent, IntPtr descriptionText, IntPtr topicText, IntPtr detailTex)
		{
			string topic = Marshal.PtrToStringAuto(topicText); 
			string detail = Marshal.PtrToStringAuto(detailTex); 
			string description = Marshal.PtrToStringAuto(descriptionText); 

			if (CallbackProgressHandler != null)
			{
				CallbackProgressHandler(percent, description, topic, detail);
			}
		}
		#endregion

		#region Callback device found functions
		public static void DoCallbackDeviceFoundMarshal(IntPtr ptr)
		{
			// Copies the native structure at ptr into a managed DeviceInfo, so the declared layout
			// of DeviceInfo must match the memory the library passes.
			DeviceInfo	device = (DeviceInfo)Marshal.PtrToStructure(ptr, typeof(DeviceInfo));

			if (CallbackDeviceFoundHandler != null)
			{
				CallbackDeviceFoundHandler(device);
			}
		}
		#endregion

		#region Set delegates
		public static void SetCallbackProgress()
		{
			CallbackProgressMarshalHandler = new CallbackProgressMarshal(DoCallbackProgressMarshal);
			// The native side receives the delegate's function pointer as an int; the delegate
			// is kept in a static field so it stays referenced for as long
			// as the library may call back.
			SetCallbackProgressUpdate(Marshal.GetFunctionPointerForDelegate(CallbackProgressMarshalHandler).ToInt32()); 
		}

		public static void SetCallbackDeviceFound()
		{
			// Follows the same pattern as SetCallbackProgress: the static field keeps the delegate
			// referenced while the library holds its pointer.
			CallbackDeviceMarshalFoundHandler = new CallbackDeviceFoundMarshal(DoCallbackDeviceFoundMarshal);
			SetCallbackDiveceFoundUpdate(Marshal.GetFunctionPointerForDelegate(CallbackDeviceMarshalFoundHandler).ToInt32());
		}
		#endregion
		
		#region Marshal delegates
		/// <summary>
		/// These signatures face the native side, so strings arrive as raw pointers and are
		/// converted in the Do...Marshal methods.
		/// </summary>
		public delegate void CallbackProgressMarshal(int percent, IntPtr descriptionText, IntPtr topicText, IntPtr detailText);
		public delegate void CallbackDeviceFoundMarshal(IntPtr deviceInfo); 
		#endregion
	}
}
