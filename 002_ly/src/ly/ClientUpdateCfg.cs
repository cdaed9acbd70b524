using System;

namespace ly
{
    /*
     * Client 配置 
     * 
     */
    public class ClientUpdateCfg : IniCfgTextResource
    {
        /// <summary>
        /// 是否检查更新
        /// </summary>
        private int miClientUpdateEnable;
        public Boolean ClientUpdateEnable
        {
            get
            {
                // -1 marks the value as not yet read. The config value is parsed once and then
                // cached.
                if (miClientUpdateEnable == -1)
                {
                    miClientUpdateEnable = DBTextResource.ParseI_s(GetValue("ClientUpdateEnable"),0);
                }
                // Only the value 1 enables update checks. A missing or unparsable key gives 0,
                // which means false.
                return (miClientUpdateEnable == 1) ? true : false;
            }
        } 
        public ClientUpdateCfg(string strName, string strPath = null)
            : base(strName, strPath)
        {
            miClientUpdateEnable = -1;
        }
  
    }
}
