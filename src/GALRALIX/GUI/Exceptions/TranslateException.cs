/*
 * Declares an exception type that adds nothing to Exception.
 */
using System;

namespace GALRALIX.GUI.Exceptions
{
	public class TranslateException : Exception
	{
	}
}
