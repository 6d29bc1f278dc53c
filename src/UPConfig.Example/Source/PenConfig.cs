/*
 * A Config subclass that adds a pen width, stored as XML attribute width.
 */
using System;
using System.Xml.Serialization;

namespace UPConfig.Example
{
	[Serializable]
	public class PenConfig : Config
	{
		[XmlAttribute( "width" )]
		public int Width = 1;
	}
}
