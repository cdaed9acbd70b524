using System.Collections.Generic;
using System.IO;
using csv;
using System;

namespace ly
{
/// <summary>
/// These values start at 1 and are fixed. They match the type byte stored in each step row, so
/// renumbering one breaks existing tables.
/// </summary>
public enum StepType
{
	Loading = 1,
	Guild	= 2,
	PlotDialogue = 3,
	EnterInstance = 4,
	PlayingInstance = 5,
	ExitInstance = 6,
	LeadtoMission = 7,
	AcceptMission = 8,
	CommitMission = 9
}
public struct StepInfo
{
	public byte type;
	public uint parm;
	public ushort index;
}

/// <summary>
/// Holds tutorial steps grouped by type byte, then keyed by parm. Within one type, a later row with
/// the same parm replaces the earlier one in text parsing.
/// </summary>
public class DBStep : DBTextResource
{
	Dictionary<byte, Dictionary<uint, StepInfo>> dictWithSteps;
	
	static DBStep instance;

	public DBStep(string strName, string strPath):base(strName, strPath)
	{
		dictWithSteps = new Dictionary<byte, Dictionary<uint, StepInfo>>();
		instance = this;
	}
	
	static public DBStep GetInstance()
	{
		return instance;
	}
	
	/// <summary>
	/// Throws KeyNotFoundException for a type that has no rows. Callers must ask only for types
	/// present in the table.
	/// </summary>
	public Dictionary<uint, StepInfo> GetSteps(byte type)
	{
		return dictWithSteps[type];
	}
	
	public override void ParseBinaryFile(string binaryFileName)
	{
	}
	
	public override void ParseBinaryMemoryStream(MemoryStream memStream)
	{
		if (dictWithSteps != null) 
		{
			dictWithSteps.Clear();
		}
		else
		{
			dictWithSteps = new Dictionary<byte, Dictionary<uint, StepInfo>>();
		}
		
		BinaryReader reader = new BinaryReader(memStream, System.Text.Encoding.UTF8);
		
		int typeCount = reader.ReadInt32();
		for (int i = 0; i < typeCount; ++i)
		{
			// Layout per group: an Int32 count, then count records of byte type, UInt32 parm and
			// UInt16 index (7 bytes each). It must stay in step with SaveToBinaryFile.
			int stepCount = reader.ReadInt32();
			
			// An empty group has no record to take its type from, so it is skipped.
			if (stepCount <= 0)
				continue;
				
			Dictionary<uint, StepInfo> dictInfos = null;
			byte type = 0;
			
			for (int j = 0; j < stepCount; ++j)
			{
				StepInfo info;
				info.type = reader.ReadByte();
				info.parm = reader.ReadUInt32();
				info.index = reader.ReadUInt16();
	
				// The group's key is taken from the first record only. Every record in the group
				// is assumed to share that type.
				if (j == 0)
				{
					dictInfos = new Dictionary<uint, StepInfo>();
					type = info.type;
				}
				// Add throws on a repeated parm, unlike the text path, which overwrites.
				dictInfos.Add(info.parm, info);
			}
				
			dictWithSteps.Add(type, dictInfos);
		}
		memStream.Close();
	}

	override protected void ParseData(string strData)
	{

		Table table = new Table();
		table.InitFromString(strData);
		for (int i = 0; i < table.Count; ++i)
		{
			StepInfo info;
			info.type = ParseBT(table.Select(i, "type"));
			info.parm = ParseUI(table.Select(i, "parm"));
			info.index = ParseUS(table.Select(i, "index"));

			Dictionary<uint, StepInfo> dictInfos = null;
			
			if (!dictWithSteps.TryGetValue(info.type, out dictInfos))
			{
				dictInfos = new Dictionary<uint, StepInfo>();
				dictWithSteps[info.type] = dictInfos;
			}
			
			dictInfos[info.parm] = info;

		}
	}
	
	public override void SaveToBinaryFile()
	{
		FileStream fileStream = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
		BinaryWriter writer = new BinaryWriter(fileStream, System.Text.Encoding.UTF8);
		
		int type_count = dictWithSteps.Count;
		writer.Write(type_count);

		KeyValuePair<byte, Dictionary<uint, StepInfo>> kv;
		Dictionary<uint, StepInfo> stepInfos;
		StepInfo info;
		
		foreach(var kva in dictWithSteps)
		{
			kv = kva;
			stepInfos = kv.Value;
			
			writer.Write(stepInfos.Count);

			foreach(var ite in stepInfos)
			{
				info = ite.Value;
				writer.Write(info.type);
				writer.Write(info.parm);
				writer.Write(info.index);
			}
	
		}
		

		// The stream is closed before the writer. The writer buffers nothing beyond what it has
		// already passed on, so the data is already written.
		fileStream.Close();
		writer.Close();
	}
	

	public override void DoUnload()
	{
		dictWithSteps.Clear();
	}	
}
}
