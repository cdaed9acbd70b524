/*
 * Builds a map from numeric ID to a list of paths out of XML text, where each Data element carries
 * an ID attribute and Locate children with a Path attribute. Each path becomes a PathInfo that
 * marks it as a directory when it has no extension. The binary save and load overrides do nothing,
 * so ParesAllData is the only way the map gets filled. GetAllData and GetData read it afterwards,
 * and DoUnload empties it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace ly
{
public class DBMiniBundleTemplate : DBTextResource
{
	[Serializable]
	public class PathInfo
	{
		public bool mbIsDir;
		public string mstrPath; 

		public PathInfo( string strPath )
		{
			// Path.GetExtension returns an empty string when there is no extension, so "ui/icons"
			// counts as a directory and "ui/icons/a.png" counts as a file.
			mbIsDir = Path.GetExtension( strPath ).Equals( string.Empty );

			if ( !mbIsDir )
				mstrPath = Quabeto.TnPathTools.GetRealPath( strPath );
			else
				mstrPath = strPath.ToLower();
		}
	}

	[Serializable]
	public class Data
	{
		public uint muiID;
		public List<PathInfo> mkAllPathInfo = new List<PathInfo>();
	}

	private Dictionary<uint, Data> mkAllData = new Dictionary<uint, Data>();

	public override void SaveToBinaryFile()
	{
	}

	public override void ParseBinaryFile( string binaryFileName )
	{
	}

	public override void ParseBinaryMemoryStream( MemoryStream memStream )
	{
	}

	public override void DoUnload()
	{
		mkAllData.Clear();
	}

	public void ParesAllData( string strData )
	{
		XmlDocument kXmlDoc = new XmlDocument();
		kXmlDoc.XmlResolver = null;
		kXmlDoc.LoadXml( strData );

		XmlElement kRootNode = kXmlDoc.DocumentElement;

		foreach ( XmlNode node in kRootNode.ChildNodes )
		{
			if ( node.Name.Equals( "Data" ) )
			{
				Data newInfo = new Data();

				// A Data element without an ID attribute keeps muiID at 0, so a second such
				// element collides on Add and throws.
				XmlAttribute idNode = node.Attributes[ "ID" ];
				if ( null != idNode )
				{
					newInfo.muiID = DBTextResource.ParseUI_s( idNode.Value );
				}

				foreach ( XmlNode child in node.ChildNodes )
				{
					if ( child.Name.Equals( "Locate" ) )
					{
						XmlAttribute pathAttr = child.Attributes[ "Path" ];
						if ( null != pathAttr )
						{
							string strPath = pathAttr.Value;
							newInfo.mkAllPathInfo.Add( new PathInfo( strPath ) );
						}
					}
				}

				mkAllData.Add( newInfo.muiID, newInfo );
			}
		}
	}

	public Data[] GetAllData()
	{
		// Returns a new array, so callers can change it without touching the map; its order
		// follows dictionary enumeration.
		Data[] kResultArray = new Data[ mkAllData.Count ];
		mkAllData.Values.CopyTo( kResultArray, 0 );
		return kResultArray;
	}

	public Data GetData( uint uiID )
	{
		Data kData;

		if ( mkAllData.TryGetValue( uiID, out kData ) )
			return kData;

		return null;
	}
};
}
