/*
 * Reads the resource strings CfgNameUsed and CfgNameInvalid through one shared ResourceManager,
 * found by the StringsUPD type, on every get.
 */
using System.Resources;

namespace UPRes
{
	// The product's strings, from StringsUPD.resx
	public class StringsUPD
	{
		private static readonly ResourceManager _resources = new ResourceManager( typeof( StringsUPD ) );

		public static string CfgNameUsed
		{
			get { return _resources.GetString( "CfgNameUsed" ); }
		}

		public static string CfgNameInvalid
		{
			get { return _resources.GetString( "CfgNameInvalid" ); }
		}
	}
}
