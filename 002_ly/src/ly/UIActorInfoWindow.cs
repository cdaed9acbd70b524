/*
 * Shows a character stat panel, either for the local player together with their pet or for a
 * friend looked up by id, with the mode chosen by Param.flag. InitUI binds the public widget
 * fields to children of the loaded prefab by reflection. InitEvent wires the buttons, client
 * events, pet events and DBActor callbacks, and UnInitEvent removes them again. ResetVar does a
 * full redraw from the current Param. ProcessActorChange swaps Param and redraws. The actor-info
 * and pet-info handlers rewrite only the three primary stats, and only in local mode.
 */
using UnityEngine;
using System.Reflection;
using System;

namespace ly
{
    namespace ui
    {
        public class UIActorInfoWindow : UIBaseWindow
        {
            /// <summary>
            /// 用于获得个人信息时的参数
            /// </summary>
            public ItemManager.PlayerParam Param = new ItemManager.PlayerParam();

            /// <summary>
            /// InitUI fills these labels by matching each field name to a child under "Panel/".
            /// Renaming a field or its prefab child leaves the field null, which is why every write
            /// to a label in ResetVar is null-checked.
            /// </summary>
            public UILabel LabelVocation;
            public UILabel LabelStrength;
            public UILabel LabelIntellent;
            public UILabel LabelStunt;
            public UILabel LabelLife;
            public UILabel LabelStuntAtk;
            public UILabel LabelStuntDef;
            public UILabel LabelPhyAtk;
            public UILabel LabelPhyDef;
            public UILabel LabelManaAtk;
            public UILabel LabelManaDef;
            public UILabel LabelCritical;
            public UILabel LabelTenacity;
            public UILabel LabelDodge;
            public UILabel LabelHit;
            public UILabel LabelBlock;
            public UILabel LabelBrokArm;

            public UIImageButton ButtonClose;
            public UIButton ButtonHelp;

            public Transform Root;

            /// <summary>
            /// The tips panel is created on the first help click, parented under Root, and reused
            /// and toggled after that.
            /// </summary>
            private GameObject help = null;

            /// <summary>
            /// Makes InitCallback and UnInitCallback idempotent. ResetVar calls one of them on
            /// every refresh, so without this guard the DBActor handlers would be added again on
            /// each redraw.
            /// </summary>
            private bool mbIsInitCallback;

            /// <summary>
            /// Set in InitUI and cleared in UnInitUI.
            /// </summary>
            public static UIActorInfoWindow SInstance;

            public UIActorInfoWindow()
            {
                mPrefabName = "UIActorInfoWindow";
            }

            protected override void InitUI()
            {
                base.InitUI();
                SInstance = this;
                mFadeInFlag = EFade.F_Alpha;
                if (null == mUIObject)
                {
                    Debug.LogError(string.Format("InitUI Error Null mUIObject [{0}]", mPrefabName));
                    return;
                }

                // GetFields() with no arguments returns public fields only. Param, Root and
                // SInstance are enumerated too, but their types match no branch, so they are
                // skipped. Private fields are never seen.
                Type type = typeof(UIActorInfoWindow);
                FieldInfo[] fields = type.GetFields();

                foreach (FieldInfo fi in fields)
                {
                    Transform child = mUIObject.transform.Find("Panel/" + fi.Name);
                    if (null == child) continue;

                    if (fi.FieldType == typeof(UILabel))
                    {
                        fi.SetValue(this, child.GetComponent<UILabel>());
                    }
                    else if (fi.FieldType == typeof(UIButton))
                    {
                        fi.SetValue(this, child.GetComponent<UIButton>());
                    }
                    else if (fi.FieldType == typeof(UISlider))
                    {
                        fi.SetValue(this, child.GetComponent<UISlider>());
                    }
                    else if (fi.FieldType == typeof(UITexture))
                    {

                        fi.SetValue(this, child.GetComponent<UITexture>());
                    }
                    else if (fi.FieldType == typeof(UIImageButton))
                    {

                        fi.SetValue(this, child.GetComponent<UIImageButton>());
                    }
                }
                #region 帮助按钮bug GUI-43
                // Looked up with FindChild rather than the "Panel/" path, and it overwrites
                // anything the reflection loop assigned to ButtonHelp.
                ButtonHelp = FindChild("ButtonHelp").GetComponent<UIButton>();
                #endregion
                // Root is the parent used later for the help panel.
                Root = mUIObject.transform.Find("Panel");

                // Registers with the auto-align manager. OnClickCloseButton later calls
                // SwitchWindow on this same window.
                UIAutoAlignWindow kAutoAlginWin = UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow();
                if (null != kAutoAlginWin)
                {
                    kAutoAlginWin.CreateSpringWindow(this);
                }
            }

            protected override void InitEvent()
            {
                if (null != ButtonClose)
                {
                    ButtonClose.mOnClickBtn += OnClickCloseButton;
                }
                #region 帮助按钮bug GUI-43
                ButtonHelp.mOnClickBtn += OnClickHelpButton;
                #endregion

                // Callbacks start registered. If Param later selects friend mode, ResetVar
                // unregisters them.
                InitCallback();

                //监听人物是否变化
                ClientEventMgr kSysMgr = ClientEventMgr.GetInstance();
                // The event argument carries the new PlayerParam that ProcessActorChange switches
                // to.
                kSysMgr.SubscribeClientEvent(ly.ClientEvent.CE_ACTOR_CHANGE, ProcessActorChange);

                kSysMgr.SubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, this.OnActorInfoUpdate);

                PetManager.GetInstance().RegisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, this.OnPetInfoUpdate);
            }

            protected override void UnInitUI()
            {
                base.UnInitUI();
                SInstance = null;
            }

            protected override void UnInitEvent()
            {
                if (null != ButtonClose)
                {
                    ButtonClose.mOnClickBtn -= OnClickCloseButton;
                }
                #region 帮助按钮bug GUI-43
                ButtonHelp.mOnClickBtn -= OnClickHelpButton;
                #endregion
                // Does nothing if ResetVar already unregistered the callbacks in friend mode.
                UnInitCallback();

                ClientEventMgr kSysMgr = ClientEventMgr.GetInstance();
                kSysMgr.UnsubscribeClientEvent(ly.ClientEvent.CE_ACTOR_CHANGE, ProcessActorChange);
                kSysMgr.UnsubscribeClientEvent(ClientEvent.CE_ACTOR_BASEINFO_UPDATE, this.OnActorInfoUpdate);

                PetManager.GetInstance().UnregisterEvent(PetManager.PetEvent.PE_PetBaseInfoChange, this.OnPetInfoUpdate);
            }

            protected override void ResetUI()
            {

            }

            protected override void ResetVar()
            {

                // Defaults to the local actor. Friend mode replaces it below.
                zenvodor.app.unit.ActorInfo kActorInfo = DBActor.LocalActorInfo;

                zenvodor.app.unit.PetInfoForClient kPetInfo = null;

                if (0 == Param.flag)
                {
                    // Local mode keeps the DBActor callbacks on, so changes to player data trigger
                    // a redraw.
                    InitCallback();

                    kPetInfo = PetManager.GetInstance().PetInfo;
                }
                else if (1 == Param.flag)
                {
                    // If no friend info is found, this can yield null, and the method then returns
                    // before touching any label.
                    kActorInfo = ItemManager.GetInstance().GetFriendInfo(Param.id);

                    // A friend view should not be redrawn when the local player's data changes, so
                    // the callbacks are dropped.
                    UnInitCallback();
                }

                // On null, every label keeps the text from the previous redraw.
                if (null == kActorInfo) return;

                // In friend mode kPetInfo is null, so the DBActor helpers receive no pet data.
                UpdateFirstProperty(kActorInfo, kPetInfo);

                if (null != LabelLife)
                {
                    LabelLife.text = kActorInfo.hp_max.ToString();
                }

                if (null != LabelStuntAtk)
                {
                    LabelStuntAtk.text = kActorInfo.stunt_attack.ToString();
                }

                if (null != LabelStuntDef)
                {
                    LabelStuntDef.text = kActorInfo.stunt_defence.ToString();
                }

                if (null != LabelPhyAtk)
                {
                    LabelPhyAtk.text = kActorInfo.physics_attack.ToString();
                }

                if (null != LabelPhyDef)
                {
                    LabelPhyDef.text = kActorInfo.physics_defence.ToString();
                }

                if (null != LabelManaAtk)
                {
                    LabelManaAtk.text = kActorInfo.magic_attack.ToString();
                }

                if (null != LabelManaDef)
                {
                    LabelManaDef.text = kActorInfo.magic_defence.ToString();
                }

                if (null != LabelCritical)
                {
                    LabelCritical.text = kActorInfo.critical.ToString();
                }

                if (null != LabelTenacity)
                {
                    LabelTenacity.text = kActorInfo.tenacity.ToString();
                }

                if (null != LabelDodge)
                {
                    LabelDodge.text = kActorInfo.dodge.ToString();
                }

                if (null != LabelHit)
                {
                    LabelHit.text = kActorInfo.hit.ToString();
                }

                if (null != LabelBlock)
                {
                    LabelBlock.text = kActorInfo.block.ToString();
                }

                if (null != LabelBrokArm)
                {
                    LabelBrokArm.text = kActorInfo.brokenarmour.ToString();
                }
            }

            /// <summary>
            /// Writes only strength, intelligence and stunt, whose values DBActor derives from both
            /// the actor and the pet. The update handlers call it alone for cheap partial
            /// refreshes.
            /// </summary>
            private void UpdateFirstProperty(zenvodor.app.unit.ActorInfo kActorInfo,
                zenvodor.app.unit.PetInfoForClient kPetInfo)
            {
                if (null != LabelStrength)
                {
                    LabelStrength.text = DBActor.GetStrengthValue(kActorInfo, kPetInfo).ToString();
                }

                if (null != LabelIntellent)
                {
                    LabelIntellent.text = DBActor.GetIntelligenceValue(kActorInfo, kPetInfo).ToString();
                }

                if (null != LabelStunt)
                {
                    LabelStunt.text = DBActor.GetStuntValue(kActorInfo, kPetInfo).ToString();
                }
            }

            /// <summary>
            /// 注册回调
            /// </summary>
            protected void InitCallback()
            {
                // Already registered. Adding again would make each DB event run ResetVar twice.
                if (this.mbIsInitCallback)
                {
                    return;
                }

                this.mbIsInitCallback = true;

                DBActor.OnPlayerInfoCallback += OnPlayerInfo;
                DBManager.GetInstance().GetDB<DBActor>().OnPlayerInfoModifyCallback += OnPlayerInfoModify;
            }

            /// <summary>
            /// 注销回调
            /// </summary>
            protected void UnInitCallback()
            {
                // Nothing to remove. This keeps the calls from ResetVar and UnInitEvent safe in
                // any order.
                if (!this.mbIsInitCallback)
                {
                    return;
                }

                this.mbIsInitCallback = false;

                DBActor.OnPlayerInfoCallback -= OnPlayerInfo;
                DBManager.GetInstance().GetDB<DBActor>().OnPlayerInfoModifyCallback -= OnPlayerInfoModify;
            }

            /// <summary>
            /// 监听是否更改人物属性，如果更改UI界面需要重绘
            /// </summary>
            /// <param name="param"></param>
            protected void ProcessActorChange(object param)
            {
                // Arguments of any other shape are ignored, and Param stays as it was.
                CEventBaseArgs kParam = param as CEventBaseArgs;
                if (null != kParam)
                {
                    ItemManager.PlayerParam kNew = kParam.arg as ItemManager.PlayerParam;
                    if (null != kNew)
                    {
                        // Param must be replaced before ResetVar, because ResetVar branches on
                        // Param.flag.
                        Param = kNew;

                        ResetVar();
                    }
                }
            }

            protected void OnClickCloseButton()
            {
                if (null != help)
                {
                    // Hides the tips panel so it is not still showing when the window opens again.
                    help.gameObject.SetActive(false);
                }

                // Hands the window back to the auto-align window it was registered with in InitUI.
                UIAutoAlignWindowManager.GetInstance().GetAutoAlignWindow().SwitchWindow(this);
            }

            /// <summary>
            /// Public entry point for a full redraw with the current Param.
            /// </summary>
            public void Refresh()
            {
                ResetVar();
            }

            protected void OnPlayerInfo()
            {
                ResetVar();
            }

            protected void OnPlayerInfoModify() {
                ResetVar();
            }

            #region 帮助按钮bug GUI-43
            protected void OnClickHelpButton()
            {
                if (help == null)
                {
                    // The panel is loaded from Resources by path and instantiated once. Later
                    // clicks only toggle it.
                    UnityEngine.Object tmp = Resources.Load("UI/UIActorAttrTipsPanel");
                    help = UnityEngine.Object.Instantiate(tmp) as GameObject;
                    // It is parented to the "Panel" transform, so the local position below is
                    // relative to that panel. Its local scale is reset to one.
                    help.transform.parent = Root;
                    help.transform.localScale = Vector3.one;
                    // A fixed local offset under Root. The z of -1 differs from the panel's own
                    // plane.
                    help.transform.localPosition = new Vector3(248, -359, -1);
                    help.SetActive(true);
                }
                else
                {
                    // Flips visibility. Closing the window also hides the panel.
                    help.SetActive(!help.activeSelf);
                }
            }
            #endregion

            /// <summary>
            /// Actor base-info updates describe the local player.
            /// </summary>
            private void OnActorInfoUpdate(CEventBaseArgs kArgs)
            {
                // In friend mode this is skipped, because it would overwrite the friend's primary
                // stats with local values.
                if (0 == Param.flag)
                {
                    UpdateFirstProperty(DBActor.LocalActorInfo, PetManager.GetInstance().PetInfo);
                }
            }

            /**
            *宠物升级也要刷新属性面板
            **/
            private void OnPetInfoUpdate(object kArgs)
            {
                // The same guard as OnActorInfoUpdate. A pet change only affects the local actor's
                // derived primary stats.
                if (0 == Param.flag)
                {
                    UpdateFirstProperty(DBActor.LocalActorInfo, PetManager.GetInstance().PetInfo);
                }
            }
        }
    }
}
