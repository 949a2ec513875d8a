/*
 * Plays, pauses, stops, mutes and scales the volume of a list of configured clips plus a list of
 * existing audio sources. Start creates one AudioSource component on this object per non-null
 * Info, copies its clip, loop flag and volume into it, and stores it in Info.Source. Start also
 * records each listed source's starting volume. The index-based playback methods and the mute and
 * volume methods act on those stored sources, so they rely on Start having run first. SetAllVolume
 * multiplies a master value by each clip's own Volume or each source's recorded volume, so earlier
 * master values never compound.
 */
using UnityEngine;
using System.Collections.Generic;

public class AudioList : MonoBehaviour {
    [System.Serializable]
    public class Info {
        public AudioClip Clip;
        public bool Loop;
        public float Volume = 1;
        [HideInInspector]
        public AudioSource Source;
    }
    [SerializeField]
    public List<Info> Audios;
    public List<AudioSource> AudioSources = new List<AudioSource>();
    /// <summary>
    /// Base volume for each entry of AudioSources at the same index; SetAllVolume scales from these
    /// rather than from the current volume.
    /// </summary>
    List<float> _audioSourcesVolume = new List<float>();

    float _volume = 1;

    public void Play(int index)
    {
        // A null or empty list, or an index at or past Count, makes the call do nothing.
        if (Audios != null && Audios.Count > 0)
        {
            if (index < Audios.Count)
            {
                if (Audios[index] != null)
                {
                    // Stopping first makes Play restart the clip from its beginning even if it is
                    // already playing.
                    Audios[index].Source.Stop();
                    Audios[index].Source.Play();
                }
            }
        }
    }

    public void Pause(int index)
    {
        if (Audios != null && Audios.Count > 0)
        {
            if (index < Audios.Count)
            {
                if (Audios[index] != null)
                {
                    Audios[index].Source.Pause();
                }
            }
        }
    }

    public void Stop(int index)
    {
        if (Audios != null && Audios.Count > 0)
        {
            if (index < Audios.Count)
            {
                if (Audios[index] != null)
                {
                    Audios[index].Source.Stop();
                }
            }
        }
    }

    public void ToggleAllMute(bool mute)
    {
        for (int i = 0; i < Audios.Count; i++)
        {
            if (Audios[i] != null)
                Audios[i].Source.mute = mute;
        }

        for (int i = 0; i < AudioSources.Count; i++)
        {
            AudioSources[i].mute = mute;
        }
    }

    public void SetAllVolume(float volume)
    {
        for (int i = 0; i < Audios.Count; i++)
        {
            if (Audios[i] != null)
                Audios[i].Source.volume = volume * Audios[i].Volume;
        }

        for (int i = 0; i < AudioSources.Count; i++)
        {
            // a source not yet seen keeps the volume it has as its own
            if (i >= _audioSourcesVolume.Count)
                _audioSourcesVolume.Add(AudioSources[i].volume);
            // Example: a base of 0.8 with master 0.5 gives 0.4, and a later call with master 1
            // restores 0.8.
            AudioSources[i].volume = volume * _audioSourcesVolume[i];
        }
    }

    void Start()
    {
        for (int i = 0; i < Audios.Count; i++)
        {
            if (Audios[i] == null)
            {
                Debug.LogError("Audios Error ! Audio : " + i);
                continue;
            }
            // Each Info gets its own AudioSource, so several clips can sound at once; null entries
            // are logged above and keep no Source.
            AudioSource source = this.gameObject.AddComponent<AudioSource>();

            source.clip = Audios[i].Clip;
            source.playOnAwake = false;
            source.loop = Audios[i].Loop;
            source.volume = Audios[i].Volume;

            Audios[i].Source = source;
        }

        for (int i = 0; i < AudioSources.Count; i++)
        {
            _audioSourcesVolume.Add(AudioSources[i].volume);
        }
    }
}
