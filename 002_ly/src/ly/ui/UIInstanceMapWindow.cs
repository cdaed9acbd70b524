using System.Collections.Generic;
using UnityEngine;

namespace ly.ui
{
    /// <summary>
    /// The instance map of an instance portal: one page for each child map of the portal's top
    /// map, with a button for each hole of the page's map (DBMap.TransInstMap), placed at the
    /// hole's uiPos and enabled when TaskManager.InsCanDo allows it. A click on a hole opens
    /// UIInstDescWindow for it. The page opens on the map that holds TaskManager.NeedInstId when
    /// one is wanted, and otherwise on the map that the portal's goto_hole names.
    /// </summary>
    public class UIInstanceMapWindow : UIBaseWindow
    {
        private UIImageButton mCloseBtn;
        private UIImageButton mLeftBtn;
        private UIImageButton mRightBtn;
        private UILabel mMapNameLabel;
        private UILabel mStarLabel;
        private Transform mHoleRoot;
        private DBMap.PortalData mCurPortal;
        private List<uint> mPageMapIds = new List<uint>();
        private int mCurPage;
        public static deleOnHideBuyVpWindow OnHideBuyVpWindowCallback;

        public DBMap.PortalData CurPortal
        {
            set { mCurPortal = value; }
        }

        public UIInstanceMapWindow()
        {
            mPrefabName = "UIInstanceMapWindow";
        }

        protected override void InitUI()
        {
            base.InitUI();
            mCloseBtn = FindChild("CloseBtn").GetComponent<UIImageButton>();
            mLeftBtn = FindChild("LeftBtn").GetComponent<UIImageButton>();
            mRightBtn = FindChild("RightBtn").GetComponent<UIImageButton>();
            mMapNameLabel = FindChild("MapNameLabel").GetComponent<UILabel>();
            mStarLabel = FindChild("StarLabel").GetComponent<UILabel>();
            mHoleRoot = FindChild("HoleRoot").transform;
        }

        protected override void InitEvent()
        {
            base.InitEvent();
            mCloseBtn.mOnClickBtn = OnClickCloseBtn;
            mLeftBtn.mOnClickBtn = OnClickLeftBtn;
            mRightBtn.mOnClickBtn = OnClickRightBtn;
        }

        protected override void UnInitEvent()
        {
            base.UnInitEvent();
            if (mCloseBtn != null)
            {
                mCloseBtn.mOnClickBtn = null;
                mLeftBtn.mOnClickBtn = null;
                mRightBtn.mOnClickBtn = null;
            }
        }

        protected override void ResetVar()
        {
            base.ResetVar();
            mPageMapIds.Clear();
            mCurPage = 0;
            DBMap db = DBManager.GetInstance().GetDB<DBMap>();
            if (db == null)
            {
                return;
            }
            uint mapId = (mCurPortal != null) ? mCurPortal.goto_hole : uint.MaxValue;
            uint needMapId;
            uint needHoleId;
            if (TaskManager.GetInstance().NeedInstId != 0 && db.GetInstHole(TaskManager.GetInstance().NeedInstId, out needMapId, out needHoleId))
            {
                mapId = needMapId;
            }
            List<uint> childMapIds = db.GetChildMapIds(db.GetTopMapId(mapId));
            if (childMapIds != null)
            {
                mPageMapIds.AddRange(childMapIds);
            }
            if (!mPageMapIds.Contains(mapId))
            {
                mPageMapIds.Add(mapId);
            }
            mCurPage = mPageMapIds.IndexOf(mapId);
        }

        protected override void ResetUI()
        {
            base.ResetUI();
            ShowPage();

            // A wanted instance is opened at once and then forgotten.
            uint needInstId = TaskManager.GetInstance().NeedInstId;
            uint mapId;
            uint holeId;
            if (needInstId != 0 && mPageMapIds.Count > 0 && DBManager.GetInstance().GetDB<DBMap>().GetInstHole(needInstId, out mapId, out holeId))
            {
                TaskManager.GetInstance().NeedInstId = 0;
                ShowInstDesc(mapId, holeId);
            }
        }

        private void ShowPage()
        {
            DBMap db = DBManager.GetInstance().GetDB<DBMap>();
            if (db == null || mPageMapIds.Count == 0)
            {
                return;
            }
            uint mapId = mPageMapIds[mCurPage];
            DBMap.TransInstMap map = db.GetTransInstMap(mapId);
            mLeftBtn.gameObject.SetActive(mCurPage > 0);
            mRightBtn.gameObject.SetActive(mCurPage < mPageMapIds.Count - 1);

            uint topMapId = db.GetTopMapId(mapId);
            mMapNameLabel.text = db.GetTopmapName(topMapId);
            foreach (DBMap.ChildMapData child in db.GetChildMaps(topMapId) ?? new List<DBMap.ChildMapData>())
            {
                if (child.id == mapId)
                {
                    mMapNameLabel.text = child.name;
                }
            }

            int holeCount = (map != null) ? map.insts.Count : 0;
            mStarLabel.text = (map != null) ? string.Format("{0}/{1}", TaskManager.GetInstance().GetMapStar(mapId), map.finish_all_star) : "";
            DBInstance dbInstance = DBManager.GetInstance().GetDB<DBInstance>();
            for (int i = 0; i < holeCount; i++)
            {
                DBMap.InstHole hole = map.insts[i];
                Transform holeTrans = mHoleRoot.Find("Hole" + i);
                if (holeTrans == null)
                {
                    continue;
                }
                holeTrans.gameObject.SetActive(true);
                holeTrans.localPosition = new Vector3(hole.uiPos.x, hole.uiPos.y, holeTrans.localPosition.z);
                UIButton btn = holeTrans.GetComponent<UIButton>();
                btn.Param = hole;
                btn.mOnClickBtnEx = OnClickHoleBtn;
                btn.isEnabled = TaskManager.GetInstance().InsCanDo(mapId, hole.ID);

                DBInstance.Instance inst = dbInstance.GetInstance(hole.instance);
                holeTrans.Find("NameLabel").GetComponent<UILabel>().text = (inst != null) ? inst.mName : "";
                holeTrans.Find("StarLabel").GetComponent<UILabel>().text = TaskManager.GetInstance().GetInstStar(mapId, hole.ID).ToString();
            }
            // The prefab's spare holes stay hidden.
            for (int i = holeCount; i < mHoleRoot.childCount; i++)
            {
                mHoleRoot.GetChild(i).gameObject.SetActive(false);
            }
        }

        private void ShowInstDesc(uint mapId, uint holeId)
        {
            UIInstDescWindow wnd = UIManager.GetInstance().GetWindow("UIInstDescWindow") as UIInstDescWindow;
            if (wnd == null)
            {
                wnd = UIManager.GetInstance().CreateWindow("UIInstDescWindow") as UIInstDescWindow;
            }
            if (wnd != null)
            {
                wnd.SetHoleInfo((int)mapId, holeId, (ushort)((mCurPortal != null) ? mCurPortal.ID : 0));
                wnd.Show();
            }
        }

        private void OnClickHoleBtn(UIButton btn)
        {
            DBMap.InstHole hole = btn.Param as DBMap.InstHole;
            if (hole != null)
            {
                ShowInstDesc(mPageMapIds[mCurPage], hole.ID);
            }
        }

        private void OnClickLeftBtn()
        {
            if (mCurPage > 0)
            {
                mCurPage--;
                ShowPage();
            }
        }

        private void OnClickRightBtn()
        {
            if (mCurPage < mPageMapIds.Count - 1)
            {
                mCurPage++;
                ShowPage();
            }
        }

        /// <summary>
        /// As in UIInstDescWindow, the energy window's callback runs once on close and is cleared.
        /// </summary>
        private void OnClickCloseBtn()
        {
            if (OnHideBuyVpWindowCallback != null)
            {
                OnHideBuyVpWindowCallback();
                OnHideBuyVpWindowCallback = null;
            }
            Hide();
        }

        public delegate void deleOnHideBuyVpWindow();
    }
}
