/*
 * Stores named settings entries as XML and keeps two copies of each list: a standard file beside
 * the executable and a user file in the local application data folder. Both are named after the
 * config type with "Config" removed. Load and Save move a whole list between a file and memory,
 * with the format version kept on the root element. CheckUpdates runs the update: when the user
 * file's version differs, it merges standard entries into the user file and asks per entry whether
 * changed user entries are kept or overwritten.
 */
using System.Xml.Serialization;
using UpControlLib;
using UPRes;
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Text;
using System.Collections.Generic;
using System.Xml;

namespace UPConfig
{
	[System.Serializable]
	public abstract class Config
	{
		[XmlAttribute("name")]
		public string Name;
		/// <summary>
		/// Stored as an ARGB integer so it fits in an XML attribute.
		/// </summary>
		[XmlAttribute("backcolor")]
		public int BackColor = SystemColors.Window.ToArgb();
		/// <summary>
		/// Entries with Visible false are left out of the dialog's list.
		/// </summary>
		[XmlAttribute("visible")]
		public bool Visible = true;
		[XmlElement("comment")]
		public string Comment = string.Empty;

		protected Config()
		{
		}

		// Return a folder with "write" property through the Windows API
		public static string SaveDir
		{
			get
			{
				// The folder is created on demand, so Load and Save can combine a file name with
				// it directly.
				string strDir = UpStuff.GetLocalApplicationDataFolder();
				if (!Directory.Exists(strDir))
					Directory.CreateDirectory(strDir);
				return strDir;
			}
		}

		/// <summary>
		/// Returns false only when the user cancels the prompt, and nothing is saved then. sMsg is
		/// a format string: {0} receives a blank line and {1} the entry name.
		/// </summary>
		public static bool CheckUpdates( Type type, string sMsg )
		{
			Version ver = new Version("4.7.2.1");

			// Fill lists
			ConfigList cl, cl2;
			ConfigList clAct = new ConfigList();	// resulting list
			ConfigList clDone = new ConfigList();	// handled non-standard configs

			cl = ConfigList.Load(type, true);	// standard
			cl2 = ConfigList.Load(type, false);	// non-standard

			// Runs only if the user file has entries and its version attribute differs from the
			// current one. A file without the attribute gives "" and so also triggers the merge.
			if( cl2.Count > 0 && string.Compare( cl2.Version, ver.ToString() )!=0 )
			{

				bool OverwriteAll = false;
				bool KeepAll = false;

				foreach( Config cfg in cl )
				{
					bool Update = false;
					bool Keep = false;

					// The standard entry always enters the result first, so without an answer to
					// keep the user entry, the standard settings win.
					clAct.Add( cfg );
					foreach( Config cfg2 in cl2 )
					{
						// Names match ignoring case. The break stops after the first match, so
						// only one user entry per standard entry is handled.
						if( string.Compare( cfg2.Name, cfg.Name, true )==0 )
						{
							if( !cfg2.Equals( cfg ) )
							{
								if( !OverwriteAll && !KeepAll )
								{
									// Yes overwrites this entry and OK overwrites all remaining
									// ones. No keeps this entry and Ignore keeps all remaining
									// ones. Any other answer aborts. After OverwriteAll or KeepAll
									// is set, no further prompts appear.
									switch( UpStuff.GetGlobalMessageHandler().YesAllNoAllCancelHandler( string.Format( sMsg, "\r\n\r\n", cfg.Name ) ) )
									{
										case DialogResult.Yes:
											// Overwrite existing config
											Update = true;
											break;
										case DialogResult.OK: 
											OverwriteAll = true;
											break;
										case DialogResult.No:
											// Keep the old, remember it
											Keep = true;
											break;
										case DialogResult.Ignore: 
											KeepAll = true;
											break;
										default: return false;
									}
								}

								if( !Update && !OverwriteAll )
								{
									// Prevent "overwriting" of config but let the user 
									// see if it differs from the standard one
									if( Keep || KeepAll )
									{
										// A kept entry is renamed so it sits beside the standard
										// one, e.g. "Print" from a file versioned "4.6" becomes
										// "Print_4.6.bak".
										cfg2.Name = string.Format( "{0}_{1}.bak", cfg2.Name, cl2.Version );
										clAct.Add( cfg2 );
									}
								}
							}

							// Identical entries are recorded here too and are not added again,
							// because the standard copy is already in the result.
							clDone.Add( cfg2 );
							break;
						}
					}
				}
            
				// merge
				foreach( Config cfg in cl2 )
				{
					// clDone holds the same instances taken from cl2, so this appends exactly the
					// user entries that have no standard counterpart.
					if( !clDone.Contains( cfg ) )
						clAct.Add( cfg );
				}   
			
				// Save	
				ConfigList.Save(type, clAct);

			}

			return true;
		}


		public object Clone()
		{
			// Deep copy by a round trip through a binary stream.
			return UpSerial.FromBinaryStream(UpSerial.ToBinaryStream(this));
		}

		/// <summary>
		/// Two entries are equal when their serialized XML text matches case-sensitively. The name
		/// is included, so entries differing only in name case count as different.
		/// </summary>
		public bool Equals( Config cfg )
		{
			if( cfg == null )
				return false;

			// compare if both XmlTags are equal
			string old = UpSerial.ToXmlTag(this, GetType()).OuterXml;
			string upd = UpSerial.ToXmlTag(cfg, cfg.GetType()).OuterXml;
			return cfg != null && string.Compare( old, upd, false)==0;
		}

		public static string Identifier = string.Empty;
	}


	public class ConfigList : List<Config>
	{
		/// <summary>
		/// Prefers the user file and falls back to the standard file when the user list is empty or
		/// missing.
		/// </summary>
		public static ConfigList Load( Type type )
		{
			ConfigList cfgs = Load( type, false );
			if( cfgs.Count == 0 )
				cfgs = Load( type, true );
			return cfgs;
		}

		public static ConfigList Load( Type type, bool standard )
		{
			// For example, type PrintConfig reads Print.cfg.
			string fn  = type.Name.Replace( "Config", "" );
			ConfigList cfgs = new ConfigList();
			FileInfo fi;

			FileStream fs = null;
			if( standard )
				fi = new FileInfo(Path.Combine( Application.StartupPath, fn + ".cfg" ));
			else
				fi = new FileInfo(Path.Combine( Config.SaveDir, fn + ".cfg" ));

			// A missing or zero-length file yields an empty list with Version "".
			if( fi.Exists && fi.Length!=0 )
			{
				fs = fi.OpenRead();

				XmlDocument doc = new XmlDocument();
				// Clearing the resolver stops external resources referenced by the document from
				// being fetched.
				doc.XmlResolver = null;
				doc.Load(fs);

				cfgs.Version = doc.DocumentElement.GetAttribute("version");

				// Every child element of the root is deserialized as the requested type.
				foreach(XmlElement node in doc.DocumentElement.ChildNodes)
				{
					cfgs.Add(UpSerial.FromXmlTag(node, type) as Config);
				}
				
				fs.Close();
			}

			return cfgs;
		}

		public static void Save( Type type, ConfigList cl )
		{
			// Create XML document
			string fn =Path.Combine( Config.SaveDir, type.Name.Replace( "Config", "" ) + ".cfg" );
            
			//File stream
			FileStream fs = new FileStream(fn, FileMode.OpenOrCreate, FileAccess.ReadWrite);

			// Seek to the beginning
			fs.Seek(0, SeekOrigin.Begin);
			// Truncating is needed because OpenOrCreate keeps old bytes, and shorter new output
			// would otherwise leave a stale tail.
			fs.SetLength(0);

			// Save Xml text
			XmlTextWriter writer = new XmlTextWriter(fs, Encoding.UTF8);

			writer.Formatting = Formatting.Indented;
			writer.WriteStartDocument();
			// The root's version attribute is what Load reads back and CheckUpdates compares.
			writer.WriteStartElement( "config" ); // root
			Version ver = new Version("4.7.2.1");
			writer.WriteAttributeString("version", ver.ToString());
			foreach( Config cfg in cl )
			{
				UpSerial.ToXmlTag(cfg, type).WriteTo(writer);
			}
				
			writer.WriteEndElement();
			writer.WriteEndDocument();
			writer.Flush();

			// Close stream
			fs.Close();
		}

		/// <summary>
		/// Not serialized with the list; Save writes it explicitly as the root attribute.
		/// </summary>
		[XmlIgnore]
		public string Version = string.Empty;
	}
}
