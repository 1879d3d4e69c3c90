/*
 * Plays sound effects and background music loaded from Resources/Sounds, all through AudioSources
 * on one object that is made on first use and made again once a scene unload destroys it. Each
 * effect name gets its own source, kept in a dictionary and reused, so repeating an effect
 * restarts it; music shares a single source.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 声音工具：音效和背景音乐
/// </summary>
public static class AudioUtil
{
    static GameObject audioGo;
    static AudioSource bgSource;//背景音乐
    static Dictionary<string, AudioSource> effectSources = new Dictionary<string, AudioSource>();//每个音效一个AudioSource

    /// <summary>
    /// 创建挂AudioSource的物体，场景卸载后重新创建
    /// </summary>
    static void CheckAudioGo()
    {
        if (audioGo == null)
        {
            audioGo = new GameObject("AudioUtil");
            bgSource = audioGo.AddComponent<AudioSource>();
            // The old sources went with the destroyed object, so their entries are dropped.
            effectSources.Clear();
        }
    }

    /// <summary>
    /// 播放音效，name是Sounds下的文件名
    /// </summary>
    public static void Play(string name, bool loop)
    {
        CheckAudioGo();
        AudioSource source;
        if (!effectSources.TryGetValue(name, out source))
        {
            source = audioGo.AddComponent<AudioSource>();
            source.clip = Resources.Load<AudioClip>("Sounds/" + name);
            effectSources.Add(name, source);
        }
        source.loop = loop;
        source.Play();
    }

    /// <summary>
    /// 播放背景音乐
    /// </summary>
    public static void PlayBg(string name, bool loop)
    {
        CheckAudioGo();
        bgSource.clip = Resources.Load<AudioClip>("Sounds/" + name);
        bgSource.loop = loop;
        bgSource.Play();
    }

    public static void StopBg()
    {
        //还没播放过就不用停
        if (bgSource != null)
        {
            bgSource.Stop();
        }
    }
}
