using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Drawing;
using System.IO;
using Image = System.Drawing.Image;
using Foundation.Diagnostics;

namespace Foundation
{
/// <summary>
/// Input Output operations helper
/// </summary>
public class IO
{

	/// <summary>
	/// Returns the path for the executing application/startup folder.
	/// </summary>
	/// <returns>Path to the executing application/startup folder.</returns>
	public static string GetApplicationStartupPath() 
	{
		string r = Application.StartupPath;
		return r;
	}

	private IO() {}
}

/// <summary>
/// Converter RTF to Text and back.
/// </summary>
public class RtfConverter
{
	/// <summary>
	/// Conversion RTF to Text.
	/// </summary>
	/// <param name="rtf">RTF text</param>
	/// <returns>Text</returns>
	public static string GetTextFromRTF(string rtf)
	{
		using (RichTextBox fake_rtb = new RichTextBox())
		{
			// The control parses the string, and the Text property returns it without formatting.
			fake_rtb.Rtf = rtf;
			return fake_rtb.Text;
		}
	}

	/// <summary>
	/// Fix RTF string
	/// </summary>
	/// <param name="rtf">Bad RTF string</param>
	/// <returns>Fixed RTF string</returns>
	public static string FixRTFText(string rtf)
	{
		using (RichTextBox fake_rtb = new RichTextBox())
		{
			fake_rtb.Rtf = rtf;
			// Returns the RTF as the control writes it back, which normalizes the input markup.
			return fake_rtb.Rtf;
		}
	}
}

/// <summary>
/// Platform enums
/// </summary>
public class Platform
{
	/// <summary>
	/// Specifies the calling convention required to call methods implemented in unmanaged code.
	/// </summary>
	public enum CallingConvention : int
	{
		/// <summary>
		/// The caller cleans the stack. This enables calling functions that
		/// take a variable number of arguments, which
		/// the Cdecl calling convention supports
		/// </summary>
		CallConvention = 2,
	}

	private Platform(){}
}

/// <summary>
/// Provides metods for working with drawing api.
/// </summary>
public class Drawing
{
	/// <summary>
	/// Creates image from stream.
	/// </summary>
	/// <param name="stream">Stream that contains data for create image.</param>
	/// <returns>Image created from stream.</returns>
	public static Image ImageFromStream(Stream stream)
	{
		// Embedded color management and image data validation are both turned off, so bad data may
		// only surface when the image is drawn.
		return Image.FromStream(stream, false, false);
	}

	/// <summary>
	/// Checks image
	/// </summary>
	/// <param name="image">Image</param>
	/// <returns>True if the specified value is not failed animation image</returns>
	public static bool IsNotFailedAnimationImage(Image image)
	{
		// Animation
		if (true == ImageAnimator.CanAnimate(image))
		{
			// Any failure while selecting a frame marks the image as failed; images that cannot
			// animate always pass.
			try
			{
				// Stepping through every time frame makes a corrupt frame fail here rather than
				// later during animation.
				for (int f=0; f < image.GetFrameCount(System.Drawing.Imaging.FrameDimension.Time); f++)
				{
					image.SelectActiveFrame(System.Drawing.Imaging.FrameDimension.Time, f);
				}
			}
			catch (Exception ex)
			{
				Tracer.WriteLine("Not animated picture" + ex.Message);
				return false;
			}
		}
		return true;
	}

	private Drawing(){}
}

/// <summary>
/// Delegates pool
/// </summary>
public class DelegatesPool 
{
	/// <summary>
	/// Add delegate
	/// </summary>
	/// <param name="del">Delegate</param>
	/// <returns>Pointer to function</returns>
	public IntPtr AddDelegate(Delegate del) 
	{
		IntPtr ptr = IntPtr.Zero;
		// Each target of a multicast delegate is stored and marshalled separately; only the
		// pointer for the last one in the invocation list is returned.
		foreach (Delegate tmp in del.GetInvocationList()) 
		{
			// Added before marshalling, so a target whose pointer cannot be made still stays in
			// the pool when the exception is thrown.
			pool_.Add(tmp);
			ptr = Marshal.GetFunctionPointerForDelegate(tmp);
			if (IntPtr.Zero == ptr) 
			{
				throw new Exception("Can not create FunctionPointerForDelegate");
			}
		}
		return ptr;
	}

	/// <summary>
	/// Holds each delegate so the garbage collector cannot reclaim it while native code still holds
	/// its function pointer; entries are never removed, so the list only grows.
	/// </summary>
	private List<Delegate>pool_ = new List<Delegate>();

}

}
