/*
 * Loads a CSV text resource of activity entries into a dictionary keyed by id, and returns entries
 * by id.
 */
using System.Collections.Generic;

namespace ly
{
    public class DBActivity2 : ly.DBTextResource
    {
        public class Info
        {
            public uint id;
            public ulong begin_time;
            public ulong ended_time;
            public string image_url;
            public string button_evnet;
            public string button_link;
            public string button_text;
        }

        private Dictionary<uint, Info> dictWithInfos = new Dictionary<uint,Info>();

        public DBActivity2(string name, string path)
            : base(name, path)
        {}

        protected override void ParseData(string strData)
        {
            var table = new csv.Table();
            table.InitFromString(strData);

            // Each parse starts from a new dictionary, so a reload drops the entries of an earlier
            // parse.
            dictWithInfos = new Dictionary<uint, Info>();
            Info info = null;

            for (int i = 0; i < table.Count; i++)
            {
                info = new Info();
                // id, begin_time and ended_time are read with uint.Parse and ulong.Parse, which
                // throw on empty or non-numeric cells.
                info.id = uint.Parse(table.Select(i, "id"));
                
                info.begin_time = ulong.Parse(table.Select(i, "begin_time"));
                info.ended_time = ulong.Parse(table.Select(i, "ended_time"));

                info.image_url = table.Select(i, "image_url");
                info.button_evnet = table.Select(i, "button_evnet");
                info.button_link = table.Select(i, "button_link");
                info.button_text = table.Select(i, "button_text");

                // Dictionary.Add throws on a repeated key, so every row must have a distinct id.
                dictWithInfos.Add(info.id, info);
            }
        }

        public Info GetInfo(uint id)
        {
            Info info = null;
            // Returns null for an id that was not loaded.
            if (dictWithInfos.TryGetValue(id, out info))
                return info;

            return null;
        }

        public override void DoUnload()
        {
            dictWithInfos.Clear();
        }

    }
}
