/*
 * Tests Config and ConfigList using NoteConfig, a Config that adds no fields. They cover saving
 * and loading, falling back to the standard file, cloning, and CheckUpdates with each answer. Each
 * test runs against the Fixture's temporary per-user folder and a standard file named Note.cfg.
 * Xml builds a file's text from "name:comment" pairs.
 */
using System;
using System.IO;
using Xunit;

namespace UPConfig.Tests
{
	[Serializable]
	public class NoteConfig : Config
	{
		public NoteConfig()
		{
		}

		public NoteConfig( string name, string comment )
		{
			Name = name;
			Comment = comment;
		}
	}

	public class ConfigTests : Fixture
	{
		public ConfigTests() : base( "Note" )
		{
		}

		/// <summary>
		/// The split pair becomes the format arguments, so Xml("1.0", "A:x") gives &lt;config
		/// version="1.0"&gt;&lt;NoteConfig
		/// name="A"&gt;&lt;comment&gt;x&lt;/comment&gt;&lt;/NoteConfig&gt;&lt;/config&gt;.
		/// </summary>
		private static string Xml( string version, params string[] configs )
		{
			string xml = "<config version=\"" + version + "\">";
			foreach( string cfg in configs )
				xml += string.Format( "<NoteConfig name=\"{0}\"><comment>{1}</comment></NoteConfig>", cfg.Split( ':' ) );
			return xml + "</config>";
		}

		[Fact]
		public void SaveThenLoadKeepsNamesOrderAndVersion()
		{
			ConfigList.Save( typeof( NoteConfig ), new ConfigList { new NoteConfig( "B", "2" ), new NoteConfig( "A", "1" ) } );
			// B stays ahead of A, so the list is not sorted, and the version comes from Save.
			Assert.Equal( "4.7.2.1|B:2|A:1", Show( ConfigList.Load( typeof( NoteConfig ) ) ) );
		}

		[Fact]
		public void LoadFallsBackToTheStandardFile()
		{
			File.WriteAllText( Standard, Xml( "1.0", "Std:s" ) );
			Assert.Equal( "1.0|Std:s", Show( ConfigList.Load( typeof( NoteConfig ) ) ) );
		}

		[Fact]
		public void CloneIsAnEqualSeparateCopy()
		{
			Config cfg = new NoteConfig( "A", "x" );
			Config copy = cfg.Clone() as Config;
			Assert.True( copy.Equals( cfg ) );
			copy.Comment = "y";
			Assert.False( copy.Equals( cfg ) );
			Assert.Equal( "x", cfg.Comment );
		}

		[Theory]
		[InlineData( "Yes to all", "4.7.2.1|Thin:new|Bold:std|Own:own" )]
		[InlineData( "No to all", "4.7.2.1|Thin:new|Thin_1.0.bak:old|Bold:std|Bold_1.0.bak:mine|Own:own" )]
		[InlineData( "Cancel", "1.0|Thin:old|Bold:mine|Own:own" )]
		public void CheckUpdatesAsksForEachChangedStandardConfig( string answer, string expected )
		{
			// Thin and Bold differ between the standard file and the user file, and Own exists
			// only in the user's. Yes to all takes the standard ones. No to all also takes them,
			// but keeps each old one as a copy named with the old version and .bak. Cancel changes
			// nothing, and CheckUpdates returns false.
			File.WriteAllText( Standard, Xml( "4.7.2.1", "Thin:new", "Bold:std" ) );
			File.WriteAllText( UserFile, Xml( "1.0", "Thin:old", "Bold:mine", "Own:own" ) );
			using( Answer( answer ) )
				Assert.Equal( answer != "Cancel", Config.CheckUpdates( typeof( NoteConfig ), "{0}{1}" ) );
			Assert.Equal( expected, Show( ConfigList.Load( typeof( NoteConfig ), false ) ) );
		}
	}
}
