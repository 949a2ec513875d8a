/*
 * Runs one round of a match. Init gathers the play state, player data and HUD panels, and builds
 * Players from the current user plus the other characters, giving each opponent a distinct random
 * nickname. Init also subscribes to character creation and death events. OnIdle counts Countdown
 * down in real time while started. Kills, attachments and the timer mark players killed or alive
 * and update the HUD, and GameOver waits DieDuration before showing the settlement dialog.
 * Settlement ranks players by Force and assigns rewards plus the user's score and rank. UnInit
 * removes the subscriptions Init made.
 */
using UnityEngine;
using System.Collections.Generic;
using Base;

/// <summary>
/// 游戏规则
/// </summary>
public class GameRule
{
    public enum OverType
    {
        Victory,    //胜利
        Kill,       //击杀
        BeKilled,   //被杀
        TimeOut,    //超时
    }

    /// <summary>
    /// 倒计时
    /// </summary>
    public float Countdown;
    /// <summary>
    /// 击杀数
    /// </summary>
    public int KillValue;
    /// <summary>
    /// 最终得分
    /// </summary>
    public int FinalScore;
    /// <summary>
    /// 结算排名
    /// </summary>
    public int FinalRank;

    /// <summary>
    /// One entry per character in the round; BeKilled drives ranking and score, and Settlement sets
    /// RewardCount.
    /// </summary>
    public class Player
    {
        public Character Character;
        public bool BeKilled;//角色被杀？
        public int RewardCount;
        public string Nickname;
    }

    public List<Player> Players = new List<Player>();

    PlayState playState;
    PlayerData playerData;
    UIHUDPanel hudPanel;
    UIHUDPopupPanel hudPopupPanel;

    /// <summary>
    /// Real-time stamp of the last countdown tick; Reset and Continue refresh it, so paused time is
    /// not subtracted.
    /// </summary>
    float _lastRealtimeSinceStartup;

    bool _started;

    OverType _currentOverType;

    public void Init()
    {
        if (playState == null)
        {
            playState = Game.App.GetState(PlayState.ID) as PlayState;
        }

        if (playerData == null)
        {
            playerData = Base.Framework.Model.GetData(PlayerData.ID) as PlayerData;
        }

        if (hudPanel == null)
        {
            hudPanel = Game.UIPanelMgr.GetPanel(UIHUDPanel.ID) as UIHUDPanel;
        }

        if (hudPopupPanel == null)
        {
            hudPopupPanel = Game.UIPanelMgr.GetPanel(UIHUDPopupPanel.ID) as UIHUDPopupPanel;
        }

        // Subscribed on every Init, so UnInit must run before Init is called again or the handler
        // is attached twice.
        CharacterManager.Instance.CreateEvent += OnCharacterCreate;

        Players.Clear();
        Player player = new Player();
        player.Character = playState.CpUser;
        player.BeKilled = false;
        player.Nickname = playerData.Archive.Nickname;
        Players.Add(player);

        List<int> idList = NicknameCfg.GetIDs();
        // The first nickname ID is dropped from the pool, so no opponent receives it.
        idList.RemoveAt(0);

        List<int> nicknameIDs = new List<int>();
        // Draws random IDs, removing each from the pool, until there is one per opponent; the pool
        // must hold at least that many IDs.
        do
        {
            int randomIndex = UnityEngine.Random.Range(0, idList.Count);
            int nicknameID = idList[randomIndex];
            if (!nicknameIDs.Contains(nicknameID))
            {
                nicknameIDs.Add(nicknameID);
                idList.Remove(nicknameID);
            }
        } while (nicknameIDs.Count < playState.OtherPlayers.Count);

        for (int i = 0; i < playState.OtherPlayers.Count; i++)
        {
            Player tempPlayer = new Player();
            tempPlayer.Character = playState.OtherPlayers[i];
            tempPlayer.BeKilled = false;
            tempPlayer.Nickname = NicknameCfg.GetContent(nicknameIDs[i]);
            Players.Add(tempPlayer);
        }

        // Every player, including the user, gets the death handler and a HUD entry.
        for (int i = 0; i < Players.Count; i++)
        {
            Players[i].Character.KilledEvent += OnKilled;

            hudPanel.AddPlayerHUD(Players[i]);
        }

        // Reset here sets the countdown and ranks the players once; the timer stays idle until
        // Play sets _started.
        Reset();
    }

    public void UnInit()
    {
        CharacterManager.Instance.CreateEvent -= OnCharacterCreate;

        for (int i = 0; i < Players.Count; i++)
        {
            Players[i].Character.KilledEvent -= OnKilled;
        }

        Players.Clear();
    }

    public void Reset()
    {
        Countdown = GlobalSetting.Countdown;
        _lastRealtimeSinceStartup = Time.realtimeSinceStartup;

        KillValue = 0;

        Rank(Players);
    }

    public void OnIdle()
    {
        if (!_started)
        {
            return;
        }

        // Example: 0.02 s of real time since the last tick lowers Countdown from 10 to 9.98.
        float deltaTime = Time.realtimeSinceStartup - _lastRealtimeSinceStartup;
        _lastRealtimeSinceStartup = Time.realtimeSinceStartup;

        Countdown -= deltaTime;

        // GameOver clears _started, so this timeout branch runs only once.
        if (Countdown <= 0)
        {
            hudPanel.TogglePromptGameOver(true, OverType.TimeOut);

            GameOver(OverType.TimeOut);
        }
    }

    /// <summary>
    /// 先分数，再死否
    /// forces利用冒泡排序
    /// </summary>
    public void Rank(List<Player> chaList)
    {
        for (int i = 0; i < chaList.Count; i++)
        {
            for (int j = i + 1; j < chaList.Count; j++)
            {
                // A killed player counts as Force -1, below any non-negative Force; live Forces 5
                // and 3 plus a dead player end up ordered 5, 3, dead.
                int forceA = chaList[i].BeKilled ? -1 : chaList[i].Character.Force;
                int forceB = chaList[j].BeKilled ? -1 : chaList[j].Character.Force;

                if (forceA < forceB)
                {
                    Player temp = chaList[i];
                    chaList[i] = chaList[j];
                    chaList[j] = temp;
                }
            }
        }
    }

    /// <summary>
    /// 结算
    /// </summary>
    public void Settlement()
    {
        Rank(Players);

        // After Rank, the index is the place: the first three places get their own reward counts
        // and all others get RankNOxRewardCount.
        for (int i = 0; i < Players.Count; i++)
        {
            if (i == 0)
            {
                Players[i].RewardCount = GlobalSetting.RankNO1RewardCount;
            }
            else if (i == 1)
            {
                Players[i].RewardCount = GlobalSetting.RankNO2RewardCount;
            }
            else if (i == 2)
            {
                Players[i].RewardCount = GlobalSetting.RankNO3RewardCount;
            }
            else
            {
                Players[i].RewardCount = GlobalSetting.RankNOxRewardCount;
            }

            if (Players[i].Character.UID == playState.CpUser.UID)
            {
                // A killed user scores 0 whatever their Force; FinalRank is 1-based.
                FinalScore = Players[i].BeKilled ? 0 : playState.CpUser.Force;
                FinalRank = i + 1;
            }
        }
    }

    public void Play()
    {
        _started = true;
        // Play restarts the countdown and the kill count, while Continue resumes without resetting
        // either.
        Reset();
    }

    public void Pause()
    {
        _started = false;
    }

    public void Continue()
    {
        _started = true;
        // Refreshing the stamp keeps the paused interval out of the next OnIdle delta.
        _lastRealtimeSinceStartup = Time.realtimeSinceStartup;
    }

    public void Stop()
    {
        _started = false;
    }

    void OnCharacterCreate(Character cha)
    {
        // Each created character reports attachments; each attachment shows "+ 1" in the
        // character's paint color and clears the leader's killed flag.
        cha.AttachedEvent += OnAttached;
    }

    void OnAttached(Character cha)
    {
        hudPanel.ShowHUDText(cha.DP_Name.position, "+ 1", cha.Setting.PaintColor);
        RefreshPlayer(cha.Leader.UID);
    }

    void OnKilled(Character killer, Character killed)
    {
        hudPanel.RemovePlayerHUD(killed.UID);

        // The user's death ends the round; the defeat prompt appears only when another character
        // made the kill.
        if (killed.UID == playState.CpUser.UID)
        {
            if (killer.UID != playState.CpUser.UID)
            {
                hudPanel.TogglePromptGameOver(true, OverType.BeKilled);
            }

            RefreshPlayer(killed.UID, true);

            GameOver(OverType.BeKilled);
        }
        else
        {
            // A kill counts for the user if the killer is the user or a character whose Leader is
            // the user.
            if(killer.UID == playState.CpUser.UID || (killer.Leader != null &&  killer.Leader.UID == playState.CpUser.UID))
            {
                hudPanel.TogglePromptGameOver(true, OverType.Kill);
                KillValue++;
            }
            hudPanel.RefreshScore();

            RefreshPlayer(killed.UID, true);
        }
    }

    void RefreshPlayer(int uid, bool beKilled = false)
    {
        // Every entry with a matching UID is updated; the loop does not stop at the first match.
        for (int i = 0; i < Players.Count; i++)
        {
            if (Players[i].Character.UID == uid)
            {
                Players[i].BeKilled = beKilled;
            }
        }
    }

    void GameOver(OverType type)
    {
        _started = false;

        _currentOverType = type;

        // The reason is kept in _currentOverType because the delayed callback reads it later; the
        // callback casts AsyncState back to GameRule, which matches the this passed as the last
        // argument.
        Utility.WaitForTime(GlobalSetting.DieDuration, ar =>
        {
            GameRule gr = (GameRule)ar.AsyncState;

            gr.OnGameOverCallback();
        }, this);
    }

    internal void OnGameOverCallback()
    {
        hudPopupPanel.ShowSettlementDlg(_currentOverType);
    }
}
