/*
 * Reads an XML command list that describes, for each actor type, which input sequences trigger
 * which skills, and builds three lookups from it. mCmdMap holds each actor type's commands.
 * mSkillTypeMap and mSkillRollInfo index skill IDs to their command type and roll entries, and
 * ParseCommand fills both as a side effect while ParseData walks the actor and command elements.
 * Element names below the root and the type and key values are compared lower-cased, but attribute
 * names and the root name must match exactly.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.IO;
using zenvodor.app.unit;

namespace ly
{
	public class DBCommandList : DBTextResource
	{
		[System.Serializable]
		public class Vocation
		{
			public int mType;
			public List<Command> mCmdSet;

			public Vocation()
			{
				mCmdSet = new List<Command>();
			}
		}

		[System.Serializable]
		public class RollInfo
		{
			public string rollname;
			public bool is_revers;
		}

		[System.Serializable]
		public class Command
		{
			public enum CmdType
			{
				CT_Null = 0,
				CT_Skill,
				CT_NormalAtk,
				CT_RunningAtk,
				CT_JumpAtk,
				CT_Run,
				CT_Jump,
				CT_Defance,
			};
			public enum OPFlag
			{
				OP_None = 0,
				OP_Up,
				OP_Down,
				OP_Back,
				OP_Forward,
				OP_Attack,
				OP_Jump,
				OP_NewStart,
				OP_A,
				OP_B,
				OP_C,
				OP_D,
				OP_E,
			};

			public CmdType mType;
			public uint mSkillID;
			public int mDelay;

			public List<OPFlag> mOpList;
			public List<RollInfo> mRollList;

			public Command()
			{
				mOpList = new List<OPFlag>();
				mRollList = new List<RollInfo>();
			}
		}

		/// <summary>
		/// Maps the actor element's type attribute to that actor's parsed commands.
		/// </summary>
		Dictionary<int,Vocation> mCmdMap;
		public Dictionary<int,Vocation> Data
		{
			get{return mCmdMap;}
		}

		/// <summary>
		/// Skill id to command type, filled only for attack, skill and defance commands; the first
		/// command to use a skill id decides its type.
		/// </summary>
		Dictionary<uint, Command.CmdType> mSkillTypeMap;
		/// <summary>
		/// Skill id to roll entries, added only for commands that end up with a non-empty roll
		/// list.
		/// </summary>
		Dictionary<uint, List<RollInfo>> mSkillRollInfo;
		public Command.CmdType GetSkillType(uint skillID)
		{
			Command.CmdType type;
			if (mSkillTypeMap.TryGetValue(skillID, out type))
			{
				return type;
			}
			// Run and jump commands are never put into mSkillTypeMap, so they also come back as
			// CT_Null here.
			return Command.CmdType.CT_Null;
		}

		public List<RollInfo> GetSkillRollInfo(uint skillID)
		{
			List<RollInfo> rollList;
			if (mSkillRollInfo.TryGetValue(skillID, out rollList))
			{
				return rollList;
			}
			return null;
		}

		public uint GetSkillID(int unit_type_id, Command.CmdType cmd_type)
		{
			Vocation v;
			if (!mCmdMap.TryGetValue(unit_type_id, out v))
			{
				// UInt32.MaxValue is the not-found result, both for an unknown actor type and for
				// an actor without a command of that type; if several commands match, the first in
				// file order wins.
				return System.UInt32.MaxValue;
			}
			foreach(var cmd in v.mCmdSet)
			{
				if (cmd.mType == cmd_type)
				{
					return cmd.mSkillID;
				}
			}
			return System.UInt32.MaxValue;
		}

		public override void SaveToBinaryFile()
		{
			// Do not support
		}

		public override void ParseBinaryFile(string binaryFileName)
		{
			// Do not support binary format for this class
		}
		
		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			// Do not support binary format for this class
		}
		
		public DBCommandList(string strName, string strPath)
			: base(strName,strPath)
		{
			mCmdMap = new Dictionary<int, Vocation>();
			mSkillTypeMap = new Dictionary<uint, Command.CmdType>();
			mSkillRollInfo = new Dictionary<uint, List<RollInfo>>();
		}

		public override void DoUnload()
		{
			Data.Clear();
			mSkillTypeMap.Clear();
			mCmdMap.Clear();
			mSkillRollInfo.Clear();
		}

		protected override void ParseData(string strData)
		{
			XmlDocument doc = new XmlDocument();
			// With no resolver, LoadXml fetches no external DTDs or entities that the document
			// refers to.
			doc.XmlResolver = null;
			doc.LoadXml(strData);
			// The root lookup is case-sensitive, and a document whose root is not named exactly
			// CommandList yields null here.
			XmlNode root = doc.SelectSingleNode("CommandList");

			foreach (XmlNode node in root.ChildNodes)
			{
				if (node.Name.ToLower() == "actor")
				{
					var voc = ParseVocation(node);
					if (voc != null)
					{
						// Two actor elements with the same type make Dictionary.Add throw
						// ArgumentException.
						mCmdMap.Add(voc.mType, voc);
					}
				}
			}
		}

		Vocation ParseVocation(XmlNode node)
		{
			XmlElement ele = node as XmlElement;
			if (ele != null)
			{
				Vocation voc = new Vocation();
				string strat = ele.GetAttribute("type");
				// GetAttribute returns an empty string for a missing attribute, which int.Parse
				// rejects with FormatException, so type is required.
				voc.mType = int.Parse(strat);
				foreach (XmlNode childNode in node.ChildNodes)
				{
					if (childNode.Name.ToLower() == "command")
					{
						var cmd = ParseCommand(childNode);
						if (cmd != null)
						{
							voc.mCmdSet.Add(cmd);
						}
					}
				}

				return voc;
			}
			return null;
		}

		Command ParseCommand(XmlNode node)
		{
			XmlElement ele = node as XmlElement;
			if (ele != null)
			{
				Command cmd = new Command();
				string strType = ele.GetAttribute("type").ToLower();
				if (strType == "skill")
					cmd.mType = Command.CmdType.CT_Skill;
				else if(strType == "normalattack")
					cmd.mType = Command.CmdType.CT_NormalAtk;
				else if(strType == "runningattack")
					cmd.mType = Command.CmdType.CT_RunningAtk;
				else if(strType == "jumpattack")
					cmd.mType = Command.CmdType.CT_JumpAtk;
				else if(strType == "run")
					cmd.mType = Command.CmdType.CT_Run;
				else if(strType == "jump")
					cmd.mType = Command.CmdType.CT_Jump;
				else if(strType == "defance")
					cmd.mType = Command.CmdType.CT_Defance;
				else
					cmd.mType = Command.CmdType.CT_Null;
				strType = ele.GetAttribute("skill_id");
				// skill_id is required in the same way, and delay below is too: an absent
				// attribute yields an empty string, and the Parse call throws FormatException.
				cmd.mSkillID = uint.Parse(strType);

				strType = ele.GetAttribute("delay");
				cmd.mDelay = int.Parse(strType);	// 输入缓冲兼容
				if (cmd.mType == Command.CmdType.CT_JumpAtk
				    || cmd.mType == Command.CmdType.CT_NormalAtk
				    || cmd.mType == Command.CmdType.CT_RunningAtk
				    || cmd.mType == Command.CmdType.CT_Skill
				    || cmd.mType == Command.CmdType.CT_Defance)
				{
					Command.CmdType oldType = Command.CmdType.CT_Null;
					// A repeated skill id keeps its first type and only logs a message; the
					// command itself is still added to its actor.
					if (!mSkillTypeMap.TryGetValue(cmd.mSkillID, out oldType))
					{
						mSkillTypeMap.Add(cmd.mSkillID, cmd.mType);
					}
					else
					{
						Game.GetInstance().Log("不同的角色使用了相同的技能ID，ID:" + cmd.mSkillID);
					}
				}

				foreach (XmlNode childNode in node.ChildNodes)
				{
					if (childNode.Name.ToLower() == "op")
					{
						Command.OPFlag flag = ParseOp(childNode);
						if (flag != Command.OPFlag.OP_None)
						{
							cmd.mOpList.Add(flag);
						}
					}
					else if (childNode.Name.ToLower() == "rollindexs")
					{
						var rollist = ParseRollInfo(childNode);
						// Each rollindexs element replaces the whole list, so when there are
						// several, only the last one is kept.
						cmd.mRollList = rollist;
					}
				}

				if (cmd.mRollList.Count > 0)
				{
					// A skill id that already has roll entries from an earlier command makes
					// Dictionary.Add throw ArgumentException, unlike the duplicate above, which is
					// only logged.
					mSkillRollInfo.Add(cmd.mSkillID, cmd.mRollList);
				}

				return cmd;
			}
			return null;
		}

		Command.OPFlag ParseOp(XmlNode node)
		{
			XmlElement ele = node as XmlElement;
			Command.OPFlag flag = Command.OPFlag.OP_None;
			// Unrecognised keys, including an empty or missing key attribute, leave OP_None, which
			// ParseCommand discards; no key maps to OP_NewStart.
			string strKey = ele.GetAttribute("key").ToLower();
			if (strKey == "up")
				flag = Command.OPFlag.OP_Up;
			else if (strKey == "down")
				flag = Command.OPFlag.OP_Down;
			else if (strKey == "back")
				flag = Command.OPFlag.OP_Back;
			else if (strKey == "forward")
				flag = Command.OPFlag.OP_Forward;
			else if (strKey == "attack")
				flag = Command.OPFlag.OP_Attack;
			else if (strKey == "jump")
				flag = Command.OPFlag.OP_Jump;
			else if (strKey == "a")
				flag = Command.OPFlag.OP_A;
			else if (strKey == "b")
				flag = Command.OPFlag.OP_B;
			else if (strKey == "c")
				flag = Command.OPFlag.OP_C;
			else if (strKey == "d")
				flag = Command.OPFlag.OP_D;
			else if (strKey == "e")
				flag = Command.OPFlag.OP_E;
			return flag;
		}

		List<RollInfo> ParseRollInfo(XmlNode node)
		{
			List<RollInfo> list = new List<RollInfo>();
			foreach (XmlNode childNode in node.ChildNodes)
			{
				RollInfo info = new RollInfo();
				XmlElement ele = childNode as XmlElement;
				string value = ele.GetAttribute("roll_name");
				info.rollname = value;
				value = ele.GetAttribute("is_revers");
				// TryParse accepts true or false in any letter case; a missing or different value
				// leaves is_revers false.
				bool.TryParse(value, out info.is_revers);
				list.Add(info);
			}
			return list;
		}
	}
}
