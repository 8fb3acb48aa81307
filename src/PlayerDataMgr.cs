/*
 * Holds the save as JSON under one PlayerPrefs key: Load reads or creates it, and every setter
 * changes a field and saves at once, the two mute setters also calling DelegateMgr.soundChange
 * when it is set.
 */
using UnityEngine;

/// <summary>
/// 玩家数据，存在 PlayerPrefs
/// </summary>
public class PlayerDataMgr : DataSingleton<PlayerDataMgr, PlayerData, int>
{
    private readonly string saveKey = "playerData";
    public PlayerData playerData;

    /// <summary>
    /// 读取存档，没有就新建；体力未设置时给满
    /// </summary>
    public void Load()
    {
        string json = PlayerPrefs.GetString(saveKey, "");
        if (string.IsNullOrEmpty(json))
        {
            playerData = new PlayerData();
        }
        else
        {
            playerData = JsonUtility.FromJson<PlayerData>(json);
        }
        if (playerData.strengthdata.nowstrength == -1)
        {
            // Strength -1 is filled from palyEnergyMax, which is 0 if the constant table has not
            // loaded.
            playerData.strengthdata.nowstrength = ConstantDataMgr.Instance.palyEnergyMax;
        }
    }

    public void Save()
    {
        PlayerPrefs.SetString(saveKey, JsonUtility.ToJson(playerData));
        PlayerPrefs.Save();
    }

    public void SetMusicMute(bool mute)
    {
        playerData.musicMute = mute;
        Save();
        if (DelegateMgr.soundChange != null)
        {
            DelegateMgr.soundChange();
        }
    }

    public void SetSoundMute(bool mute)
    {
        playerData.soundMute = mute;
        Save();
        if (DelegateMgr.soundChange != null)
        {
            DelegateMgr.soundChange();
        }
    }

    public int GetCurLv()
    {
        return playerData.level;
    }

    /// <summary>
    /// 进入下一关，最后一关重复玩
    /// </summary>
    public void ToNextLevel()
    {
        // Moves on only if a row for the next level exists, e.g. with no level 11 a player on 10
        // stays on 10; the save happens either way.
        if (FBDataMgr.Instance.GetDataById(playerData.level + 1) != null)
        {
            playerData.level++;
        }
        Save();
    }
}
