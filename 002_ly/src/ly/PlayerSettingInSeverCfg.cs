/*
 * Reads and writes per-player client settings, stored as single bytes in
 * DBActor.LocalActorInfo.bin_client_settings.reserved and indexed by the PlayerSetting value.
 * SetPlayerSetting changes only the local copy, and Save sends the whole settings block to the
 * server, so call Save after setting values. GetInstance returns null until InitInstance has run.
 */
using zenvodor.protocol;
using UnityEngine;
using static zenvodor.protocol.c2ss;

namespace ly
{
    public class PlayerSettingInSeverCfg
    {
        static PlayerSettingInSeverCfg SInstance = null;

        public enum PlayerSetting : int
        {
			PS_NewGuide = 0,
			PS_NewGuide_Step,
        }

        public static void InitInstance()
        {
            SInstance = new PlayerSettingInSeverCfg();
            SInstance.Init();
        }
        public static PlayerSettingInSeverCfg GetInstance()
        {
            return SInstance;
        }

        private PlayerSettingInSeverCfg()
        {
			
        }
        private void Init()
        {         
                        
        }
		public byte GetPlayerSetting(PlayerSetting eSetting)
		{
			return GetPlayerSetting((int)eSetting);
		}
        /// <summary>
        /// The index goes straight into the reserved array, so an index outside it throws
        /// IndexOutOfRangeException.
        /// </summary>
        public byte GetPlayerSetting(int iSetting)
        {
			return DBActor.LocalActorInfo.bin_client_settings.reserved[iSetting];
        }
        public void SetPlayerSetting(PlayerSetting eSetting, byte btSettingValue)
        {
			DBActor.LocalActorInfo.bin_client_settings.reserved[(int)eSetting] = btSettingValue;        
        }
        public void Save()
        {
            // 通知服务器[只有这里做保存新手设置的动作]
            ReqSaveClientSetting kMessage = new ReqSaveClientSetting(DBActor.LocalActorInfo.bin_client_settings);
			Net.NetClient.GetInstance().SendData(kMessage.ToBin());
        }
    }
}
