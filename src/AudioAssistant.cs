/*
 * Base component that holds serialized audio settings (clip, autoplay flag, volume rate, delay,
 * pitch and fade-in duration), each exposed through a plain get/set property, and leaves playback
 * itself to subclasses. On Start it calls the abstract Play only when the autoplay flag is set and
 * otherwise does nothing. None of the settings are read here, so how volume, delay, pitch and
 * fade-in take effect depends entirely on each Play override.
 */
using UnityEngine;
using UniRx.Triggers;
using UniRx;

public abstract class AudioAssistant : MonoBehaviour
{
    //********************************
    //変数

    /// <summary>オーディオクリップ</summary>
    [SerializeField] protected AudioClip _audioClip = null;
    /// <summary>AudioClip</summary>
    public AudioClip AudioClip
    {
        get { return _audioClip; }
        set { _audioClip = value; }
    }

    /// <summary>初めにAudioを再生する</summary>
    [SerializeField] protected bool _isAutoPlay = false;
    /// <summary>初めにAudioを再生する</summary>
    public bool IsAutoPlay
    {
        get { return _isAutoPlay; }
        set { _isAutoPlay = value; }
    }

    /// <summary>ボリュームの割合</summary>
    [SerializeField] protected float _volumeRate = 1f;
    /// <summary>ボリュームの割合</summary>
    public float VolumeRate
    {
        get { return _volumeRate; }
        set { _volumeRate = value; }
    }

    /// <summary>リリックが再生されるまでの時間</summary>
    [SerializeField] protected float _delay = 0;
    /// <summary>リリックが再生されるまでの時間</summary>
    public float Delay
    {
        get { return _delay; }
        set { _delay = value; }
    }

    /// <summary>再生速度を調整するための値（初期値は1、0以上で設定）</summary>
    [SerializeField] protected float _pitch = 1f;
    /// <summary>再生速度を調整するための値（初期値は1、0以上で設定）</summary>
    public float Pitch
    {
        get { return _pitch; }
        set { _pitch = value; }
    }

    /// <summary>XXXの時間かけてフェードインする</summary>
    [SerializeField] protected float _fadeInDuration = 0;
    /// <summary>XXXの時間かけてフェードインする</summary>
    public float FadeInDuration
    {
        get { return _fadeInDuration; }
        set { _fadeInDuration = value; }
    }

    //********************************
    //関数

    protected virtual void Start()
    {
        // A subclass that overrides Start without calling base.Start also loses autoplay.
        if (_isAutoPlay)
        {
            Play();
        }
        else
        {
            return;
        }

    }

    //再生
    public abstract void Play();
}
