using System;

namespace PrintReceiver
{
	/// <summary>
	/// The method bytes of a .ppg archive, and the way its errors reach the user.
	/// </summary>
	public class ZipConstants
	{
		public const byte DEFLATE = 4;
		public const byte GZIP    = 6;

		/// <summary>
		/// This library has no window, so the message goes to standard error.
		/// </summary>
		public static void ShowError(string message)
		{
			Console.Error.WriteLine(message);
		}
	}
}
