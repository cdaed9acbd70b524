/*
 * Maps a one-byte badge effect type to a path string, loaded from CSV columns "type" and "path" or
 * from a binary stream. SaveToBinaryFile writes an int32 count, then per entry a uint key, the
 * byte type and a length-prefixed UTF-8 path. ParseBinaryMemoryStream reads those back in the same
 * order. GetInfo widens the byte type to the uint key. Count reports the row count recorded by
 * ParseData.
 */
using System.Collections.Generic;
using System.IO;
using System;
using ly;
using UnityEngine;
using System.Text;
using csv;

namespace ly
{
public class DBTeamBadgeEffect : DBTextResource 
{
	[Serializable]
	public class EffectInfo 
	{
		public byte type;

		public string path;
	}

	Dictionary<uint, EffectInfo> effectMap;

	/// <summary>
	/// Set only by ParseData to the full CSV row count, including rows skipped for a bad type, and
	/// left unchanged by a binary load.
	/// </summary>
	uint count;

	public override void SaveToBinaryFile()
	{
		FileStream memStream = new FileStream( mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None );
		BinaryWriter writer = new BinaryWriter( memStream, System.Text.Encoding.UTF8 );

		int iCount = effectMap.Count;

		writer.Write( iCount );
        foreach ( KeyValuePair<uint, EffectInfo> kPair in effectMap )
		{
			uint uiID = kPair.Key;
			EffectInfo effInfo = kPair.Value;

			writer.Write( uiID );

			writer.Write(effInfo.type);
			// BinaryWriter writes the string with a length prefix, which ReadString in
			// ParseBinaryMemoryStream consumes.
			writer.Write(effInfo.path);
		}
		
		writer.Close();
		memStream.Close();	
	}

	public override void ParseBinaryFile( string binaryFileName )
	{
		return;
	}
	
	public override void ParseBinaryMemoryStream( MemoryStream memStream )
	{
		if ( null == effectMap )
		{
			effectMap = new Dictionary<uint, EffectInfo>();
		}
		else
			effectMap.Clear();
		
		BinaryReader reader = new BinaryReader( memStream, System.Text.Encoding.UTF8 );
		
		int iCount = reader.ReadInt32();
		
		for ( int i = 0; i < iCount; i++ )
		{
			uint uiID = reader.ReadUInt32();

			EffectInfo effInfo = new EffectInfo();

			effInfo.type = reader.ReadByte();
			effInfo.path = reader.ReadString();

			effectMap.Add( uiID, effInfo );
		}
		// The caller's stream is closed once every entry has been read.
		memStream.Close();
	}

	public DBTeamBadgeEffect( string strName, string strPath )
		: base( strName, strPath )
	{	
	}


	public override void DoUnload()
	{		
		effectMap.Clear();
	}

	public EffectInfo GetInfo( byte type )
	{
		EffectInfo effInfo = null;
		
		// The byte is cast to uint because the map is keyed by uint, so type 5 looks up key 5.
		if (effectMap.TryGetValue( (uint)type, out effInfo ))
			return effInfo;
		
		return null;
	}

	public uint Count{
		get{
			return count;
		}
	}
	
	protected override void ParseData( string strData )
	{
		Table kTable = new Table();
		kTable.InitFromString( strData );

		effectMap = new Dictionary<uint, EffectInfo>(kTable.Count);

		count = (uint)kTable.Count;

		for ( int i = 0; i < kTable.Count; i++ )
		{
			EffectInfo kTeamBadgeEffectInfo = new EffectInfo();

			//type id
			if(!Byte.TryParse( kTable.Select(i,"type"),out kTeamBadgeEffectInfo.type ))
			{
				// The logged row number i is the zero-based index into the table.
				Debug.LogError( string.Format( "表[{0}]中第[{1}]行ID不正确!", mStrPath, i ) );
                continue;
            }
            
            // The entry is added before its path is set; the map holds the same object, so the
            // later assignment still shows in lookups. A repeated type makes Add throw.
            effectMap.Add((uint)kTeamBadgeEffectInfo.type, kTeamBadgeEffectInfo);

            kTeamBadgeEffectInfo.path = kTable.Select(i, "path");
		}
	}	
}
}
