/*
 * Plays music and sound effects on two AudioSources, loading clips by name through LoadMgr and
 * caching them by formatted path. Mute flags are stored in PlayerDataMgr and also set on the
 * sources. Play, pause and resume calls check the stored flags first.
 */
using System.Collections.Generic;
using UnityEngine;

public class SoundMgr : MonoSingleton<SoundMgr>
{
    public AudioSource musicAudio;
    public AudioSource soundAudio;
    public Dictionary<string, AudioClip> audioClip = new Dictionary<string, AudioClip>();

    public void SetMusicMute(bool mute)
    {
        PlayerDataMgr.Instance.SetMusicMute(mute);
        musicAudio.mute = mute;
    }

    public void SetSoundMute(bool mute)
    {
        PlayerDataMgr.Instance.SetSoundMute(mute);
        soundAudio.mute = mute;
    }

    public void PlayMusic(string mName, bool loop = true)
    {
        // Muted music is not even loaded; nothing plays until PlayMusic is called again after
        // unmuting.
        if (PlayerDataMgr.Instance.playerData.musicMute)
        {
            return;
        }

        LoadMusic(mName, (AudioClip clip) =>
        {
            musicAudio.Stop();
            musicAudio.clip = clip;
            musicAudio.loop = loop;
            musicAudio.Play();
        });
    }

    public void PlaySound(string mName)
    {
        if (PlayerDataMgr.Instance.playerData.soundMute)
        {
            return;
        }

        LoadMusic(mName, (AudioClip clip) =>
        {
            // Pitch and volume are reset to 1 for every effect, and PlayOneShot lets effects
            // overlap on one source.
            soundAudio.pitch = 1;
            soundAudio.volume = 1;
            soundAudio.clip = clip;
            soundAudio.PlayOneShot(clip);
            soundAudio.loop = false;
        });
    }

    public void StopMusic()
    {
        musicAudio.Stop();
    }

    public void StopSound()
    {
        soundAudio.Stop();
    }

    public void PauseMusic()
    {
        if (PlayerDataMgr.Instance.playerData.musicMute)
        {
            return;
        }

        musicAudio.Pause();
    }

    public void ResumeMusic()
    {
        if (PlayerDataMgr.Instance.playerData.musicMute)
        {
            return;
        }

        musicAudio.UnPause();
    }

    private void LoadMusic(string mName, System.Action<AudioClip> action)
    {
        string path = string.Format(PathConfig.MusicPath, mName);
        // A cache hit invokes action synchronously; otherwise action runs when LoadMgr answers.
        if (audioClip.ContainsKey(path))
        {
            action?.Invoke(audioClip[path]);
            return;
        }

        Singleton<LoadMgr>.Instance.LoadAsset(path, (UnityEngine.Object obj) =>
        {
            var clip = obj as AudioClip;
            // The check keeps Add from throwing when two requests for the same clip both finish.
            if (!audioClip.ContainsKey(path))
            {
                audioClip.Add(path, clip);
            }

            action?.Invoke(clip);
        });
    }
}

public class MusicName
{
    /// <summary>
    /// LoadMusic formats these names into PathConfig.MusicPath.
    /// </summary>
    public static string success = "success";
    public static string fail = "fail";
    public static string brick = "brick";
    public static string iceBomb = "iceBomb";
    public static string bomb = "bomb";
    public static string bgm = "bgm";
}
