/*
 * Holds the user's settings in one shared instance, created on the first GetInstance call. The
 * constructor sets defaults, then Init replaces every stored field with its PlayerPrefs value,
 * using Init's own fallback when a key is absent. On a first run, for example, MusicVolume ends up
 * 0.8, not 1. Booleans are stored as integers 1 or 0. Save writes every persisted field back.
 * SavePanelPos writes only the two panel position strings. PhyDeath is neither loaded nor saved.
 */
using System.Text;
using UnityEngine;

namespace ly
{
    /// <summary>
    /// 用户使用的一些全局配置
    /// </summary>
    public class GlobalSettings
    {
        static GlobalSettings msInstance = null;

        public bool   EnableDamage;
        public float  MusicVolume;    // [0,1]
        public float  SFXVolume;    // [0,1]
        public bool   Mute;       // [0,1]
        public int    GraphicLevel;
        public bool   HidePlayers;
        public bool   PhyDeath;
        public string ControlPanelPos;
        public string SkillPanelPos;
        public string LastAccount;
        public string LastServerIP;
        public int LastActorIndex;
        public bool ShowFriendsEffect;

        public static GlobalSettings GetInstance()
        {
            if (msInstance == null) {
                msInstance = new GlobalSettings();
            }
            return msInstance;
        }

        private GlobalSettings()
        {
            EnableDamage   = true;
            MusicVolume = 1;
            SFXVolume = 1;
            GraphicLevel   = (int)EGraphicLevel.NORMAL;
            ControlPanelPos = "0,0";
            SkillPanelPos = "0,0";
            LastAccount = "";
            LastServerIP = "";
            ShowFriendsEffect = true;
            Init();
        }

        private void Init()
        {
            // Any positive stored integer enables damage, while the other flags below need exactly
            // 1.
            EnableDamage     = PlayerPrefs.GetInt("EnableDamage", 1) > 0;
            MusicVolume = PlayerPrefs.GetFloat("MusicVolume", 0.8f);
            SFXVolume    = PlayerPrefs.GetFloat("SFXVolume", 1);
            LastAccount = PlayerPrefs.GetString("LastAccount", "");
            LastServerIP = PlayerPrefs.GetString("LastServerIP", "");
            LastActorIndex = PlayerPrefs.GetInt("LastActorIndex", 0);
            // A -1 fallback marks a level that was never stored, so it is chosen automatically
            // below.
            GraphicLevel = PlayerPrefs.GetInt("GraphicLevel", -1);
            Mute = PlayerPrefs.GetInt("Mute", 0) == 1;
            HidePlayers = PlayerPrefs.GetInt("HidePlayers", 0) == 1;
            ShowFriendsEffect = PlayerPrefs.GetInt("ShowFriendsEffect", 1) == 1;
            // Applies the loaded mute state to NGUI's sound volume at once, as full volume or
            // silence.
            NGUITools.soundVolume = Mute ? 0 : 1;
            ControlPanelPos = PlayerPrefs.GetString("ControlPanelPos", "0,0");
            SkillPanelPos = PlayerPrefs.GetString("SkillPanelPos", "0,0");
            // Accepts only levels 0 to 2. A missing key (-1) or a stored 3 falls back to the
            // automatic choice, which is stored only when Save is later called.
            if(GraphicLevel < 0 || GraphicLevel > 2)
            {
                GraphicLevel = Game.AutoAjustGraphicLevel();
            }
        }

        public void Save()
        {
            PlayerPrefs.SetInt("EnableDamage", EnableDamage ? 1 : 0);
            PlayerPrefs.SetFloat("MusicVolume", MusicVolume);
            PlayerPrefs.SetFloat("SFXVolume", SFXVolume);
            PlayerPrefs.SetString("LastAccount", LastAccount);
            PlayerPrefs.SetString("LastServerIP", LastServerIP);
            PlayerPrefs.SetInt("LastActorIndex", LastActorIndex);
            PlayerPrefs.SetInt("GraphicLevel", GraphicLevel);
            PlayerPrefs.SetInt("Mute", Mute ? 1 : 0);
            PlayerPrefs.SetInt("HidePlayers", HidePlayers ? 1 : 0);
            PlayerPrefs.SetInt("ShowFriendsEffect", ShowFriendsEffect ? 1 : 0);
            PlayerPrefs.SetString("ControlPanelPos", ControlPanelPos);
            PlayerPrefs.SetString("SkillPanelPos", SkillPanelPos);
        }

        public void SavePanelPos()
        {
            PlayerPrefs.SetString("ControlPanelPos", ControlPanelPos);
            PlayerPrefs.SetString("SkillPanelPos", SkillPanelPos);
        }
    }
}
