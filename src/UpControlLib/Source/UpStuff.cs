// UpControlLib: the members of the maker's control library that UPConfig calls.
using System;
using System.IO;
using System.Windows.Forms;

namespace UpControlLib
{
	public static class UpStuff
	{
		/// <summary>
		/// One handler shared by every caller.
		/// </summary>
		private static readonly Msg _msg = new Msg();

		// The running program's own per-user folder
		public static string GetLocalApplicationDataFolder()
		{
			// A folder named after ProductName; it is not created here.
			return Path.Combine( Environment.GetFolderPath( Environment.SpecialFolder.LocalApplicationData ), Application.ProductName );
		}

		public static Msg GetGlobalMessageHandler()
		{
			return _msg;
		}

		public static IImageProvider GetGlobalImageProvider()
		{
			return null;
		}
	}
}
