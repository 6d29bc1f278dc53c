// UpControlLib: the members of the maker's control library that UPConfig calls.
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;

namespace UpControlLib
{
	public static class UpSerial
	{
		public static Stream ToBinaryStream( object obj )
		{
			// Rewound to 0, so the caller can read it from the start.
			MemoryStream ms = new MemoryStream();
			new BinaryFormatter().Serialize( ms, obj );
			ms.Position = 0;
			return ms;
		}

		public static object FromBinaryStream( Stream stream )
		{
			return new BinaryFormatter().Deserialize( stream );
		}

		// The object's XML element, without namespace declarations
		public static XmlElement ToXmlTag( object obj, Type type )
		{
			XmlSerializerNamespaces ns = new XmlSerializerNamespaces();
			// An empty prefix mapped to the empty namespace keeps the XmlSerializer from writing
			// its xmlns declarations.
			ns.Add( string.Empty, string.Empty );
			StringWriter sw = new StringWriter();
			new XmlSerializer( type ).Serialize( sw, obj, ns );

			XmlDocument doc = new XmlDocument();
			// Parsing the written text again yields the root XmlElement of a new XmlDocument.
			doc.LoadXml( sw.ToString() );
			return doc.DocumentElement;
		}

		public static object FromXmlTag( XmlElement tag, Type type )
		{
			// XmlNodeReader lets the serializer read the element directly, without first writing
			// it out as text.
			return new XmlSerializer( type ).Deserialize( new XmlNodeReader( tag ) );
		}
	}
}
