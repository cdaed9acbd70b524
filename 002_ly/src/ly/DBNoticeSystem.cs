/*
 * Holds the notice table, keyed by notice index, filled either from CSV text through ParseData or
 * from a binary stream through ParseBinaryMemoryStream, and written back in the same binary layout
 * by SaveToBinaryFile. NoticeSystemManager is a lazily created singleton that fetches this
 * database from DBManager once and forwards lookups to it.
 */
using System.IO;
using System.Collections.Generic;

namespace ly
{
	//! 公告系统.
	public class DBNoticeSystem : DBTextResource
	{
		/// <summary>
		/// Layout: an Int32 entry count, then per entry the ulong key, the ulong notice_idx and two
		/// length-prefixed UTF-8 strings; ParseBinaryMemoryStream must read the fields in this
		/// exact order.
		/// </summary>
		public override void SaveToBinaryFile()
		{
			FileStream fs = new FileStream(mDBBinaryFileName, FileMode.Create, FileAccess.Write, FileShare.None);
			BinaryWriter ww = new BinaryWriter(fs, System.Text.Encoding.UTF8);
			int count = mkNoticeDataMap.Count;
			ww.Write(count);

			foreach (KeyValuePair<ulong, NoticeSystemInfo> kvp in mkNoticeDataMap)
			{
				ulong id = kvp.Key;
				NoticeSystemInfo noticeInfo = kvp.Value;
				ww.Write(id);
				ww.Write(noticeInfo.notice_idx);
				ww.Write(noticeInfo.name);
				ww.Write(noticeInfo.description);
			}
			fs.Close();
			ww.Close();
		}

		public override void ParseBinaryFile(string binaryFileName)
		{
			
		}

		public override void ParseBinaryMemoryStream(MemoryStream memStream)
		{
			// The map is reused when present and cleared, so reloading replaces every entry
			// instead of appending to old ones.
			if( mkNoticeDataMap == null)
			{
				mkNoticeDataMap = new Dictionary<ulong, NoticeSystemInfo>();
			}
			else
			{
				mkNoticeDataMap.Clear();
			}

			BinaryReader br = new BinaryReader(memStream, System.Text.Encoding.UTF8);
			int count = br.ReadInt32();

			for (int i = 0; i < count; ++i)
			{
				ulong key = br.ReadUInt64();
				NoticeSystemInfo noticeInfo = new NoticeSystemInfo();
				noticeInfo.notice_idx = br.ReadUInt64();
				noticeInfo.name = br.ReadString();
				noticeInfo.description  = br.ReadString();
				// Add throws if the stream holds the same key twice.
				mkNoticeDataMap.Add(key, noticeInfo);
			}
			memStream.Close();
		}

		//! 构造.
		public DBNoticeSystem(string strName, string strPath) : base(strName, strPath)
		{
			mkNoticeDataMap = new Dictionary<ulong, NoticeSystemInfo>();
		}

		protected override void ParseData(string strData)
		{
			csv.Table tableSettings = new csv.Table();
			tableSettings.InitFromString(strData);
			for (int i = 0; i < tableSettings.Count; i++)
			{
				NoticeSystemInfo noticesystem_info = new NoticeSystemInfo();
				// The notice index doubles as the dictionary key, so a repeated notice_system_idx
				// row makes Add throw.
				noticesystem_info.notice_idx = ParseUS(tableSettings.Select(i, "notice_system_idx"));
				noticesystem_info.name = tableSettings.Select(i, "name");
				noticesystem_info.description = tableSettings.Select(i, "description");
				
				mkNoticeDataMap.Add(noticesystem_info.notice_idx, noticesystem_info);
			}
		}

		/// <summary>
		/// Returns the live dictionary, so changes made by the caller change the loaded data.
		/// </summary>
		public Dictionary<ulong, NoticeSystemInfo> GetAllNotice()
		{
			return mkNoticeDataMap;
		}
		public List<ulong> GetAllNoticeID()
		{
			List<ulong> _list = new List<ulong>();
			foreach(ulong id in mkNoticeDataMap.Keys)
			{
				_list.Add(id);
			}
			return _list;
		}
		public NoticeSystemInfo GetNoticeDataByID(ulong id)
		{
			// A missing id yields null rather than an exception.
			if (!mkNoticeDataMap.ContainsKey(id))
				return null;
			
			return mkNoticeDataMap[id];
		}

		public override void DoUnload()
		{
			mkNoticeDataMap.Clear();
		}

		#region 成员变量
		Dictionary<ulong, NoticeSystemInfo> mkNoticeDataMap;
		#endregion
	}

	// 公告系统管理. 负责管理所有公告.
	public class NoticeSystemManager
	{
		static NoticeSystemManager instance;

		private NoticeSystemManager()
		{
			// The database reference is taken once, on the first GetInstance call.
			mDBNoticeSystem = DBManager.GetInstance().GetDB<DBNoticeSystem>();
		}

		public static NoticeSystemManager GetInstance()
		{
			if (instance == null)
			{
				instance = new NoticeSystemManager();
			}
			return instance;
		}

		//! 获取一条公告.
		public NoticeSystemInfo GetNoticeSystemInfo(ulong id)
		{
			return mDBNoticeSystem.GetNoticeDataByID(id);
		}

		//! 获取所有公告.
		public Dictionary<ulong, NoticeSystemInfo> GetAllNoticeSystem()
		{
			return mDBNoticeSystem.GetAllNotice();
		}


		private DBNoticeSystem mDBNoticeSystem;
		//! 主界面指针.
		private ui.UIMainmapWindow main;
	}
}
