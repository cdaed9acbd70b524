/*
 * Manages an actor's skill effects by delegating to the shared EffectManager and keeping the
 * server in step. Removals made here are reported to the server with a bullet-clear request.
 * Bullet-clear notifications from the server are routed by a static handler to EffectManager's
 * destroy list, so RegisterAllMessage must run before such notifications arrive.
 */
using UnityEngine;
using ly;
using System;
using Net;
using zenvodor.protocol;
using static zenvodor.protocol.ss2c;
using static zenvodor.protocol.c2ss;

namespace ly
{
    /// <summary>
    /// 特效管理者
    /// </summary>
    public class SkillEffectCtrl : BaseCtrl
    {
        /// <summary>
        /// Play count stored as a ushort, so in the default unchecked context AddEffectCount wraps
        /// past 65535.
        /// </summary>
        ushort musEffectCount;//特效播放次数
        public bool mbIsLocalEffect = true;//是否是本地的特效

        /// <summary>
        /// 特效播放次数
        /// </summary>
        public ushort EffectCount
        {
            get
            {
                return musEffectCount;
            }
        }
        //增加次数
        public void AddEffectCount(ushort usCountDelta)
        {
            musEffectCount += usCountDelta;
        } 

        //直接设置播放的次数
        public void SetEffectCount(ushort usCount)
        {
            musEffectCount = usCount;
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public SkillEffectCtrl(Actor owner) : base(owner)
        {
            musEffectCount = 0;
        }

        /// <summary>
        /// 注册消息
        /// </summary>
        public static void RegisterAllMessage()
        {
            // Subscribes once for the whole class rather than per instance, since the handler is
            // static and needs no actor.
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_BULLET_CLEAR_NOTIFY_NOTIFY,
                HandleBulletClear);
        }

        /// <summary>
        /// 服务器删除特效的消息
        /// </summary>
        public static void HandleBulletClear(ushort protocol, byte[] data)
        {
            ByteArray buffer = new ByteArray(data);
            RepBulletClearNotify response = new RepBulletClearNotify();
            response.FromBin(buffer);

            // Destruction is queued in EffectManager rather than carried out inside the network
            // callback.
            EffectManager.GetInstance().AddToDestroyList(response.bullet_id);
        }

        /// <summary>
        /// 添加一个技能效果
        /// </summary>
        public void AddSkillEffect(UInt32 uiSkillEffectID, EffectBaseComponent kGameObject)
        {
            EffectManager.GetInstance().AddSkillEffect(uiSkillEffectID, kGameObject);
        }

        /// <summary>
        /// 移除技能效果
        /// </summary>
        public void RemoveSkillEffect(UInt32 uiSkillEffectID)
        {
            // The server is told only when EffectManager reports that the effect was actually
            // removed, so an unknown id sends nothing.
            if (EffectManager.GetInstance().RemoveEffect(uiSkillEffectID))
            {
                SendRemoveEffect(uiSkillEffectID);
            }     
        }

        /// <summary>
        /// 自己清除服务器的效果数据
        /// 1、清除服务器的数据
        /// 服务器会发送绑定的消息
        /// 2、清除客户端的数据
        /// 服务器会发送删除的消息
        /// </summary>
        public void SendRemoveEffect(UInt32 uiSkillEffectID)
        {
            // Nothing is sent unless the inherited mIsSendMsg flag is set.
            if (mIsSendMsg)
            {
                ReqBulletClearNotify request = new ReqBulletClearNotify();
                request.bullet_id = uiSkillEffectID;
                NetClient.GetInstance().SendData(request.ToBin());
            }
        }

    }
}
