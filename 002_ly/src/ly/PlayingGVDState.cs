/*
 * Extends the inherited playing state so that the server picks which client is the main machine.
 * On Enter it subscribes to the main-AI message and turns the global AI flag off. On Exit it
 * unsubscribes and turns the flag back on. Each main-AI message decides whether this client is the
 * main machine, and only when that role changes does it give every robot's AI to this client or to
 * remote control. On game start it marks the local player's unit IDs as self and removes other
 * self-typed copies before the base handles the start, and on release it destroys the self-typed
 * player actors.
 */
using System;
using fsm;
using zenvodor.data;
using static zenvodor.protocol.c2ss;
using static zenvodor.protocol.ss2c;

using Net;
using zenvodor.app.unit;
using zenvodor.app.quest;
using zenvodor.app.item;
using zenvodor.app.team;

using zenvodor.app.shop;
using UnityEngine;
using zenvodor.app.relation;

namespace ly
{
    public class PlayingGVDState : PlayingGVGState
    {
        public PlayingGVDState(uint id, Machine machine) : base(id, machine) {}
        public PlayingGVDState(uint id, Machine machine, Machine.State owner) : base(id, machine, owner) {}

        /// <summary>
        /// The global AI flag stays false from here until OnInstanceStart sets it, and Exit sets it
        /// back to true whatever happened in between.
        /// </summary>
        public override void Enter()
        {
            base.Enter();
            Game.GetInstance().SubscribeNetNotify(kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI, HandleServerMsg);
            AI.SAllEnable = false;
        }

        public override void Exit()
        {
            base.Exit();
            Game.GetInstance().UnsubscribeNetNotify(kMSGIDX_REP_PVE_GAME_SCENE_MAIN_AI, HandleServerMsg);
            AI.SAllEnable = true;
        }

        /// <summary>
        /// Parses the main-AI reply and compares the unit it names with the local player's UID.
        /// Equality makes this client the main machine, and any other unit index means it is not.
        /// </summary>
        void HandleServerMsg(ushort protocol, byte[] data)
        {
            Net.ByteArray ba = new Net.ByteArray(data);
            RepPVEGameSceneMainAI rep = new RepPVEGameSceneMainAI();
            rep.FromBin(ba);

            Game game = Game.GetInstance();
            bool main_machine;
            LocalPlayer lp = (game.GetLocalPlayer() as LocalPlayer);
            if (rep.unit_idx.Equals(lp.UID))
            {
                main_machine = true;
            }
            else
            {
                main_machine = false;
            }

            // Robots are reassigned only when the role changes, so a message that repeats the
            // current role touches nothing. Example: IsMainMachine is false and the message names
            // the local player, so main_machine becomes true. Each robot whose IsCreaterOnline is
            // 0 then switches to RT_GVELocal with AI on, and every other robot becomes RT_Remote
            // with AI off.
            if (game.IsMainMachine != main_machine)
            {
                Robot robot = null;
                foreach (Actor actor in game.MainInterface.PlayerSet.Values)
                {
                    if (actor is Robot)
                    {
                        robot = actor as Robot;
                        if (main_machine&&robot.IsCreaterOnline == 0)
                        {
                            robot.SwitchType(Robot.RobotType.RT_GVELocal);
                            robot.ActiveAI(true);
                        }
                        else
                        {
                            robot.SwitchType(Robot.RobotType.RT_Remote);
                            robot.ActiveAI(false);
                        }
                    }
                }
                // Stored after the loop so that the next message is compared against the new role.
                game.IsMainMachine = main_machine;
            }
                
        }

        protected override void OnGameStart(RepPVEGameStart msg)
        {
            Game game = Game.GetInstance();
            // Both guards return without calling base.OnGameStart, so the base start handling is
            // skipped when the game or its main interface is missing.
            if (game == null)
            {
                return;
            }

            Main mainIF = game.MainInterface;
            if (mainIF == null)
            {
                return;
            }
            // The self type is stamped in three places: the game's LocalPlayerID, the local
            // player's own unit ID, and every actor in PlayerSet or ActorSet that shares its
            // obj_idx.
            Game.GetInstance().LocalPlayerID.type = (byte)UNIT_TYPE.UNIT_TYPE_SELF;
            Game.GetInstance().GetLocalPlayer().mUintID.type = (byte)UNIT_TYPE.UNIT_TYPE_SELF;

            foreach (Actor actor in Game.GetInstance().MainInterface.PlayerSet.Values)
            {
                if (actor.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                {
                    actor.mUintID.type = (byte)UNIT_TYPE.UNIT_TYPE_SELF;
                }
            }
            foreach (Actor actor in Game.GetInstance().MainInterface.ActorSet.Values)
            {
                if (actor.mUintID.obj_idx == Game.GetInstance().LocalPlayerID.obj_idx)
                {
                    actor.mUintID.type = (byte)UNIT_TYPE.UNIT_TYPE_SELF;
                }
            }
            //服务端把左上角的那几个自己给发过来了，妈蛋
            int index = 0;
            foreach (PlayerAttr player in msg.players)
            {
                // Any other player that the message marks as self is rebuilt as an ID with type 0,
                // the same obj_idx and the same serial_idx, and any actor stored under that key is
                // destroyed.
                if (player.UID.type == (uint)UNIT_TYPE.UNIT_TYPE_SELF && player.UID.obj_idx != Game.GetInstance().LocalPlayerID.obj_idx)
                {
                    UnitID remote_player_uid = new UnitID();
                    remote_player_uid.obj_idx = player.UID.obj_idx;
                    // index follows the foreach position, so msg.players[index] is the same entry
                    // as player.
                    remote_player_uid.serial_idx = msg.players[index].UID.serial_idx;
                    remote_player_uid.type = 0;

                    Actor actor = null;
                    // The two sets are checked separately and DestroyActor is called for each hit,
                    // so an actor held in both sets gets two calls with the same ID.
                    if (Game.GetInstance().MainInterface.PlayerSet.TryGetValue(remote_player_uid, out actor))
                    {
                        Game.GetInstance().MainInterface.DestroyActor(remote_player_uid);
                    }

                    Actor actor2 = null;
                    if (Game.GetInstance().MainInterface.ActorSet.TryGetValue(remote_player_uid, out actor2))
                    {
                        Game.GetInstance().MainInterface.DestroyActor(remote_player_uid);
                    }
                }
                index++;
            }

            // Base handling runs last, after the cleanup, so it sees the actor sets already
            // pruned.
            base.OnGameStart(msg);
        }

        protected override void OnInstanceStart()
        {
            base.OnInstanceStart();
            AI.SAllEnable = true;
        }

        /// <summary>
        /// After the base release, destroys the actor of every cached player whose UID type is
        /// self. A null mPlayersData means there is nothing to destroy.
        /// </summary>
        protected override void ReleaseVar()
        {
            base.ReleaseVar();
            Game game = Game.GetInstance();
            if (mPlayersData != null)
            {
                foreach (PlayerAttr player in mPlayersData.Values)
                {
                    if (player.UID.type == (uint)UNIT_TYPE.UNIT_TYPE_SELF)
                    {
                        game.MainInterface.DestroyActor(player.UID);
                    }
                }
            }
        }
    }
}
