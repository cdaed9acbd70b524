/*
 * A lazily created single instance that reads dialogue text from the NPC dialog CSV table, either
 * by one id or by a random pick from an id list.
 */
using System;
using System.Runtime;
using ly.Maths;

namespace ly
{  
    public class DialogManager
    {
        //实例
        private static DialogManager instance;
        //数据库对象
        private DBCSV mDB;

        /// <summary>
        /// 禁止实例化
        /// </summary>
        private DialogManager()
        {
            // The table is fetched once, when the first GetInstance call builds the instance.
            mDB = DBManager.GetInstance().GetDB(DBCFG.NPCDIALOG) as DBCSV;
        }

        /// <summary>
        /// 获取对话管理器的全局对象
        /// </summary>
        /// <returns></returns>
        public static DialogManager GetInstance()
        {
            if (null == instance)
            {
                instance = new DialogManager();
            }
            return instance;
        }
      
        /// <summary>
        /// 通过id获取文字内容
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public string GetContent(uint id)
        {
            return mDB.Table.Select(id.ToString(), "content");
        }

        /// <summary>
        /// 通过id列表随机获取
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        public string GetRandomContent(string ids)
        {
            // An empty list returns an empty string without touching the table.
            if ("" == ids)
            {
                return "";
            }
            // Ids are separated by single spaces, so "12 15 20" yields three candidates.
            string[] idArray = ids.Split(new char[] { ' ' });
            int index = Random_.Range(0, idArray.Length);
            // Literal backslash-n sequences stored in the table become real line breaks here.
            // GetContent leaves them as they are.
            return mDB.Table.Select(idArray[index], "content").Replace(@"\n", "\n");
        }
    }
}
