/*
 * Loads monster AI parameters from CSV text into a dictionary keyed by AI number. The base class
 * supplies the name and path constructor, the ParseData hook and the ParseUI conversion, and each
 * table row becomes one AIInfo record. The constructor registers the object as a private static
 * instance, and DoUnload clears the dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ly
{

public class DBMonsterAITemplate : DBTextResource
{
	// AI信息
	public class AIInfo
	{
		public uint ai_idx;		                    // AI编号
		public uint stand_rate;		                // 怪物停留几率
		public uint walk_rate;		                // 怪物巡逻几率
		public uint chase_rate;		                // 怪物追逐几率
		public uint walk_pos_radius;		        // 怪物巡逻范围 
		public uint chase_pos_radius;		        // 追逐目标后能离开出生点的距离
		public uint flee_pos_radius;		        // 当目标超出追逐范围时能逃离的距离 
		public uint walk_attack_rate;		        // 怪物巡逻时可攻击目标几率
		public uint chase_attack_rate;		        // 怪物追逐时可攻击目标几率
		public uint underattack_wait_rate;	        // 怪物被攻击后等待几率
		public uint underattack_flee_rate;	        // 怪物被攻击后逃跑几率
	}
	
	// 根据AI编号存储AI信息
	private Dictionary<uint, AIInfo> mkAllAIInfo;
	
	#region 创建回收
	// 销毁
	public override void DoUnload()
	{
		// Clears the entries but keeps the dictionary object that ParseData adds into.
		mkAllAIInfo.Clear();
	}
	
    // 构造
    public DBMonsterAITemplate(string strName, string strPath)
        : base(strName, strPath)
    {
		mkAllAIInfo = new Dictionary<uint, AIInfo>();
		
		// Each construction replaces the stored instance, so the most recently created template is
		// the one held.
		SInstance = this;
    }
    #endregion
	
	// 解析二进制文本
	protected override void ParseData(string strData)
	{                
		// Base parsing runs first; the rows are then read again from the same text.
		base.ParseData(strData);
		
        csv.Table mkCvsTable = new csv.Table();
        mkCvsTable.InitFromString(strData);
		
		// 存储ai信息到队列中
		AIInfo temp = null;
		for (int i = 0; i < mkCvsTable.Count; i++)
		{
            temp = new AIInfo();
            temp.ai_idx = ParseUI(mkCvsTable.Select(i, "ai_idx"));
            temp.stand_rate = ParseUI(mkCvsTable.Select(i, "stand_rate"));
            temp.walk_rate = ParseUI(mkCvsTable.Select(i, "walk_rate"));
            temp.chase_rate = ParseUI(mkCvsTable.Select(i, "chase_rate"));
            temp.walk_pos_radius = ParseUI(mkCvsTable.Select(i, "walk_pos_radius"));
            temp.chase_pos_radius = ParseUI(mkCvsTable.Select(i, "chase_pos_radius"));
            temp.flee_pos_radius = ParseUI(mkCvsTable.Select(i, "flee_pos_radius"));
            temp.walk_attack_rate = ParseUI(mkCvsTable.Select(i, "walk_attack_rate"));
            temp.chase_attack_rate = ParseUI(mkCvsTable.Select(i, "chase_attack_rate"));
            temp.underattack_wait_rate = ParseUI(mkCvsTable.Select(i, "underattack_wait_rate"));
            temp.underattack_flee_rate = ParseUI(mkCvsTable.Select(i, "underattack_flee_rate"));
            // Dictionary.Add throws ArgumentException on a repeated key, so each row's ai_idx must
            // be unique and entries from an earlier parse must have been cleared by DoUnload.
            mkAllAIInfo.Add(temp.ai_idx, temp);
		}
	}
    #region 单例方法
    private static DBMonsterAITemplate Instance
    {
        get
        {
            return SInstance;
        }
    }
    private static DBMonsterAITemplate SInstance = null; 
    #endregion
}
}
