/*
 * Keeps scene entries, each an ID with a minimum level, keyed by ID. The map is filled either from
 * CSV text in ParseData or from a binary stream in ParseBinaryMemoryStream. SaveToBinaryFile
 * writes exactly the layout the stream reader expects: an int32 count, then per entry a uint key,
 * the uint mID and the ushort need_level. The constructor stores the newest instance for the
 * static GetInstance.
 */
using System;
using System.Text;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using ly;
using csv;

namespace ly
{
public class DBScene : DBTextResource
{
	[Serializable]
	public class DBSceneInfo
	{
		public uint mID;
		public ushort need_level;
	}

	private Dictionary< uint, DBSceneInfo > mkSceneInfoMap;
	private static DBScene mkInstance;

	public override void SaveToBinaryFile()
	{
		FileStream memStream = new FileStream( mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None );
		BinaryWriter writer = new BinaryWriter( memStream, System.Text.Encoding.UTF8 );

		// A map of 2 entries writes 4 + 2 × (4 + 4 + 2) = 24 bytes.
		int iCount = mkSceneInfoMap.Count;
		writer.Write( iCount );

		foreach ( KeyValuePair<uint, DBSceneInfo> kPair in mkSceneInfoMap )
		{
			uint uiID = kPair.Key;
			DBSceneInfo kSceneInfo = kPair.Value;
			writer.Write( uiID );

			writer.Write( kSceneInfo.mID );
			writer.Write( kSceneInfo.need_level );
		}

		memStream.Close();
		writer.Close();
	}


	public override void ParseBinaryFile( string binaryFileName )
	{
		return;
	}

	public override void ParseBinaryMemoryStream( MemoryStream memStream )
	{
		// The map is reused when it exists, so a stream load after a CSV load replaces its
		// contents.
		if ( null == mkSceneInfoMap )
			mkSceneInfoMap = new Dictionary<uint, DBSceneInfo>();
		else
			mkSceneInfoMap.Clear();

		BinaryReader reader = new BinaryReader( memStream, System.Text.Encoding.UTF8 );

		int iCount = reader.ReadInt32();

		// Fields are read in the same order and widths in which SaveToBinaryFile wrote them; any
		// mismatch shifts every later read.
		for ( int i = 0; i < iCount; i++ )
		{
			uint uiID = reader.ReadUInt32();
			DBSceneInfo kSceneInfo = new DBSceneInfo();
			kSceneInfo.mID = reader.ReadUInt32();
			kSceneInfo.need_level = reader.ReadUInt16();
			mkSceneInfoMap.Add( uiID, kSceneInfo );
		}

		// The stream passed in by the caller is closed here.
		memStream.Close();
	}

	public static DBScene GetInstance()
	{
		return mkInstance;
	}

	public DBScene( string strName, string strPath )
		: base( strName, strPath )
	{
		// Each new instance replaces the static one, so GetInstance gives the most recently built
		// DBScene.
		mkInstance = this;
	}

	public DBSceneInfo GetSceneInfo( uint uiID )
	{
		DBSceneInfo kSceneInfo;

		// Needs ParseData or ParseBinaryMemoryStream to have run first, because the map is null
		// until one of them creates it.
		if ( mkSceneInfoMap.TryGetValue( uiID, out kSceneInfo ) )
			return kSceneInfo;

		return null;

	}

	public override void DoUnload()
	{
		mkSceneInfoMap.Clear();
	}

	protected override void ParseData( string strData )
	{
		csv.Table kTable = new csv.Table();
		kTable.InitFromString( strData );

		// ParseData creates a new map instead of clearing the old one.
		mkSceneInfoMap = new Dictionary<uint, DBSceneInfo>();

		for ( int i = 0; i < kTable.Count; i++ )
		{
            DBSceneInfo kSceneInfo = new DBSceneInfo();
            kSceneInfo.mID = DBTextResource.ParseUI(kTable.Select(i, "type_id"));
            kSceneInfo.need_level = DBTextResource.ParseUS_s(kTable.Select(i, "lv_min"));
			
			// Keyed by mID, so the saved key always equals mID, and a repeated type_id makes Add
			// throw.
			mkSceneInfoMap.Add( kSceneInfo.mID, kSceneInfo );
		}
	}
}
}
