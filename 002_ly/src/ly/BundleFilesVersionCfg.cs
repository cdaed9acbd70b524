/*
 * Holds one record per bundle ID, each an ID with an IsAllNew flag, plus a last game init version
 * string, and moves them between XML text and an XML file on local storage. ParseData reads the
 * version from a root attribute and turns each child node into a BundleVersionInfo through the
 * InitDataFromXml loader, keyed by its ID. AddData and GetData edit and query that map in memory.
 * Save rebuilds the same shape, one child element per record, and writes it to the local path.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace ly
{
	public class BundleFilesVersionCfg : CFGTextResource
	{
		private readonly string SRootName = "BundelFilesVersion";
		private readonly string SLastGameInitVersion = "LastGameInitVersion";

		public string mstrLastGameInitVersion = string.Empty;
		public Dictionary<uint, BundleVersionInfo> mkAllBundleInfo = new Dictionary<uint, BundleVersionInfo>();

		public class BundleVersionInfo : DBTextResource.InitDataFromXml
		{
			[UintStringParseAttribute( 0 )]
			public uint ID;

			[BooleanStringParseAttribute( false )]
			public bool IsAllNew;

			/// <summary>
			/// Needed by ParseData, which creates an empty record and lets the XML loader fill its
			/// fields.
			/// </summary>
			public BundleVersionInfo()
			{

			}

			public BundleVersionInfo( uint uiID, bool bIsAllNew )
			{
				ID = uiID;
				IsAllNew = bIsAllNew;
			}
		}

		public BundleFilesVersionCfg( string strName, string strPath )
			: base( strName, strPath )
		{
		}

		/// <summary>
		/// Dictionary.Add throws if the ID is already present, so each ID can be added only once
		/// until DoUnload clears the map.
		/// </summary>
		public BundleVersionInfo AddData( uint uiID, bool bAllNew )
		{
			BundleVersionInfo kTemp = new BundleVersionInfo( uiID, bAllNew );

			mkAllBundleInfo.Add( uiID, kTemp );

			return kTemp;
		}

		public BundleVersionInfo GetData( uint uiID )
		{
			BundleVersionInfo kVersionInfo = null;

			if ( mkAllBundleInfo.TryGetValue( uiID, out kVersionInfo ) )
				return kVersionInfo;

			// A missing ID gives null rather than throwing.
			return null;
		}

		public override void DoUnload()
		{
			mkAllBundleInfo.Clear();
		}

		protected override void ParseData( string strData )
		{
			base.ParseData( strData );

			var xmlDoc = new XmlDocument();
			xmlDoc.XmlResolver = null;
			xmlDoc.LoadXml( strData );

			XmlElement RootNode = xmlDoc.DocumentElement;
			if ( null == RootNode )
				return;

			// GetAttribute gives an empty string when the attribute is absent, and the root
			// element's name is not checked.
			mstrLastGameInitVersion = RootNode.GetAttribute( SLastGameInitVersion );

			// The map is not cleared first, so a child whose ID is already in the map makes Add
			// throw.
			foreach ( XmlNode subNode in RootNode.ChildNodes )
			{
				var kData = new BundleVersionInfo();
				DBTextResource.InitDataFromXml.SLoadFromXMLNode( kData, subNode, null );
				mkAllBundleInfo.Add( kData.ID, kData );
			}
		}

		public override void Save()
		{
			base.Save();

			XmlDocument xmlDoc = new XmlDocument();
			XmlDeclaration xmlDec = xmlDoc.CreateXmlDeclaration( "1.0", "utf-8", null );
			xmlDoc.AppendChild( xmlDec );

			XmlElement RootNode = xmlDoc.CreateElement( SRootName );
			RootNode.SetAttribute( SLastGameInitVersion, mstrLastGameInitVersion );
			xmlDoc.AppendChild( RootNode );

			foreach ( BundleVersionInfo kInfo in mkAllBundleInfo.Values )
			{
				XmlElement remarketNode = DBTextResource.InitDataFromXml.SCreateXMLNodeFromObject( xmlDoc, kInfo );
				RootNode.AppendChild( remarketNode );
			}

			// The target directory may not exist yet, and XmlDocument.Save fails without it, so it
			// is created first.
			string localpath = AssetManager.GetLocalPathNoPrefix( mStrPath );
			string dic = Path.GetDirectoryName( localpath );
			if ( !Directory.Exists( dic ) )
				Directory.CreateDirectory( dic );

			xmlDoc.Save( localpath );
		}
	}
}
