/*
 * A persistent singleton that runs music and sound effects. With music off, every song of
 * playlists[0] loops at once, one source each, all from the same cached time. With music on,
 * source 0 plays the current song of playlists[currentPlaylist]. Each switch sets the fade target
 * to 0 and stores the clip swap in onMusicVolumeTargeted. Update fades toward the target and runs
 * the swap once it is reached, and the swap sets the target back to 1. Effects play on the first
 * idle pooled source, and the pool grows when every source is busy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// One source per song of playlists[0], created in Awake; index 0 also plays the current song
    /// while music is on.
    /// </summary>
    [HideInInspector] public List<AudioSource> audioSourceMusic = new List<AudioSource>();
    List<AudioSource> audioSourceSound = new List<AudioSource>();
    public List<MusicPlaylist> playlists = new List<MusicPlaylist>();
    /// <summary>
    /// Index 0 holds the music-off loop set; playlist switching cycles through 1 to Count-1, which
    /// is why this starts at 1.
    /// </summary>
    int currentPlaylist = 1;

    //Variables
    public List<SoundClip> sounds = new List<SoundClip>();
    Dictionary<Sound, SoundClip> soundsTypeMap = new Dictionary<Sound, SoundClip>();
    /// <summary>
    /// Lets UpdateVolume look up the per-clip volume of whatever clip an effect source holds.
    /// </summary>
    Dictionary<AudioClip, SoundClip> soundsClipMap = new Dictionary<AudioClip, SoundClip>();
    public float volume = .5f;  // [0,1]

    //Controls
    static AudioManager instance; // a single instance is create and then it will persist for the entire game

    /// <summary>
    /// Tempo of the playing song; it is held at 0 while music fades or is off, and RythmPulser
    /// treats 0 as no pulse.
    /// </summary>
    public float bpm;

    // Music
    bool musicOn;

    float currentMusicVolume;
    /// <summary>
    /// A pending clip swap, run once when currentMusicVolume reaches its target and then cleared.
    /// </summary>
    Action onMusicVolumeTargeted;

    float songStartStamp;
    /// <summary>
    /// Accumulates the time spent with music off, pushing back the auto-advance deadline measured
    /// from songStartStamp.
    /// </summary>
    float songEndDelay;

    public SoundClip volumeControlSound;
    public SoundClip volumeControlBorderSound;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
        else
        {
            Destroy(this.gameObject);
        }

        // Counting from the existing size reuses sources already in the list and adds only enough
        // to reach one per song.
        for (int i = audioSourceMusic.Count; i < playlists[0].songs.Count; i++)
        {
            AudioSource source = gameObject.AddComponent<AudioSource>();
            source.volume = 1;
            audioSourceMusic.Add(source);
        }

        // Entries whose type is None, whose type was already seen, or whose clip was already seen
        // are logged and skipped, so the first entry wins.
        foreach (SoundClip soundType in sounds)
        {
            if (soundType.type == Sound.None)
            {
                Debug.Log(soundType.clip.name + " doesnt have enum value.");
                continue;
            }
            else if (soundsTypeMap.ContainsKey(soundType.type))
            {
                Debug.Log(soundType.clip.name + " has same enum value as " + soundsTypeMap[soundType.type].clip.name + ".");
                continue;
            }
            else if (soundsClipMap.ContainsKey(soundType.clip))
            {
                Debug.Log(soundType.clip.name + " is a duplicat.");
                continue;
            }
            else
            {
                soundsTypeMap.Add(soundType.type, soundType);
                soundsClipMap.Add(soundType.clip, soundType);
            }
        }

        // currentMusicVolume starts at 0 and TurnOffMusic sets the target to 0, so the first
        // Update runs the queued swap that starts the loops.
        UpdateVolume();
        TurnOffMusic();
    }

    [Serializable]
    public class MusicPlaylist
    {
        [HideInInspector] public int currentSong;
        [HideInInspector] public float songTimeCache;
        public List<MusicClip> songs = new List<MusicClip>();

        public string name = "";
    }

    [Serializable]
    public class MusicClip
    {
        public AudioClip clip;
        public float bpm = 60;
    }

    [Serializable]
    public class SoundClip
    {
        public Sound type;
        public AudioClip clip;
        public float volume = 1;
    }

    float targetMusicVolume = 1;

    const float volumeStep = .1f;

    public void Update()
    {
        // Tween music playing
        if (currentMusicVolume < targetMusicVolume)
        {
            // The fade moves 1 unit per second, so a full fade from 1 to 0 takes a second; source
            // volume is volume*fade*0.8, floored at 0.001.
            currentMusicVolume = Math.Min(currentMusicVolume + Time.deltaTime, targetMusicVolume);
            foreach (var audioSource in audioSourceMusic)
            {
                audioSource.volume = Math.Max(volume * currentMusicVolume * .8f, .001f);
            }
        }
        else if (currentMusicVolume > targetMusicVolume)
        {
            currentMusicVolume = Math.Max(currentMusicVolume - Time.deltaTime, targetMusicVolume);
            foreach (var audioSource in audioSourceMusic)
            {
                audioSource.volume = Math.Max(volume * currentMusicVolume * .8f, .001f);
            }
        }
        else if (onMusicVolumeTargeted != null)
        {
            onMusicVolumeTargeted();
            onMusicVolumeTargeted = null;
        }

        // While music is off, elapsed time goes into songEndDelay and the auto-advance check is
        // skipped.
        if (!musicOn)
        {
            songEndDelay += Time.deltaTime;
            return;
        }

        // Change current song after a while
        var playlist = playlists[currentPlaylist];
        // The next song starts 1.5 s before this clip ends: a 180 s clip started at t=100 with no
        // off time advances once real time passes 278.5.
        if (Time.realtimeSinceStartup - songStartStamp > playlist.songs[playlist.currentSong].clip.length + songEndDelay - 1.5f)
        {
            playlist.currentSong = (playlist.currentSong + 1) % playlist.songs.Count;
            PlayNextSong();

            songEndDelay = 0;
            songStartStamp = Time.realtimeSinceStartup;
        }
    }

    /// <summary>
    /// With no instance, loads the AudioManager prefab from Resources and returns null for this
    /// call, so callers have to handle null.
    /// </summary>
    public static AudioManager Get()
    {
        if (instance == null)
        {
            Instantiate(Resources.Load("Audio/AudioManager"));
            return null;
        }
        else
        {
            return instance;
        }
    }

    public enum Sound
    {
        None,
        musicSwitch1,
        musicSwitch2,
        musicTurnOn,
        musicTurnOff,
        catMeow,
        glassBreak,
        explosion,
        sheep,
    }

    float stamp;
    /// <summary>
    /// All user controls share stamp: any input within 0.1 s of the last accepted one is ignored.
    /// </summary>
    const float delay = .1f;

    //Music
    public void OnStopPlay()
    {
        if (stamp + delay > Time.realtimeSinceStartup)
        {
            return;
        }

        stamp = Time.realtimeSinceStartup;

        if (musicOn)
        {
            TurnOffMusic();
        }
        else
        {
            TurnOnMusic();
        }
    }

    /// <summary>
    /// After fading out, saves the loop set's position into playlists[0], stops every source, and
    /// resumes the current playlist's song on source 0 from its own cached time.
    /// </summary>
    void TurnOnMusic()
    {
        musicOn = true;

        targetMusicVolume = 0;
        bpm = 0;
        onMusicVolumeTargeted = () =>
        {
            targetMusicVolume = 1;

            playlists[0].songTimeCache = audioSourceMusic[0].time;

            var playlist = playlists[currentPlaylist];

            for (int i = 0; i < audioSourceMusic.Count; i++)
            {
                audioSourceMusic[i].Stop();
                audioSourceMusic[i].loop = false;
            }

            var song = playlist.songs[playlist.currentSong];

            audioSourceMusic[0].clip = song.clip;
            audioSourceMusic[0].time = playlist.songTimeCache;

            bpm = song.bpm;

            audioSourceMusic[0].Play();
        };

        PlaySound(Sound.musicTurnOn);
    }

    void TurnOffMusic()
    {
        musicOn = false;

        // A pending swap is run before it is replaced, so its clip change is not lost.
        if (onMusicVolumeTargeted != null)
        {
            onMusicVolumeTargeted();
        }
        targetMusicVolume = 0;
        onMusicVolumeTargeted = () =>
        {
            targetMusicVolume = 1;

            // Before music has ever been on, source 0 has no clip, so no position is saved.
            if (audioSourceMusic[0].clip != null)
            {
                playlists[currentPlaylist].songTimeCache = audioSourceMusic[0].time;
            }

            var songs = playlists[0].songs;

            for (int i = 0; i < songs.Count; i++)
            {
                audioSourceMusic[i].Stop();
                audioSourceMusic[i].clip = songs[i].clip;
                audioSourceMusic[i].loop = true;
                audioSourceMusic[i].Play();
                // Time is set after Play, and every loop gets the same offset, so the layers stay
                // in sync.
                audioSourceMusic[i].time = playlists[0].songTimeCache;
            }
        };

        // bpm is nonzero only while a song plays, so the initial call from Awake plays no turn-off
        // sound.
        if (bpm > 0)
        {
            PlaySound(Sound.musicTurnOff);
        }
        bpm = 0;
    }

    public void OnNextSong()
    {
        if (!musicOn)
        {
            return;
        }

        if (stamp + delay > Time.realtimeSinceStartup)
        {
            return;
        }

        stamp = Time.realtimeSinceStartup;

        var playlist = playlists[currentPlaylist];
        playlist.currentSong = (playlist.currentSong + 1) % playlist.songs.Count;
        PlayNextSong();

        PlaySound(Sound.musicSwitch1);
    }

    public void OnPreviousSong()
    {
        if (!musicOn)
        {
            return;
        }

        if (stamp + delay > Time.realtimeSinceStartup)
        {
            return;
        }

        stamp = Time.realtimeSinceStartup;

        var playlist = playlists[currentPlaylist];
        playlist.currentSong--;
        if (playlist.currentSong < 0)
        {
            // Stepping back from the first song wraps to the last.
            playlist.currentSong = playlist.songs.Count - 1;
        }
        PlayNextSong();

        PlaySound(Sound.musicSwitch2);
    }

    public void OnNextPlaylist()
    {
        if (!musicOn)
        {
            return;
        }

        if (stamp + delay > Time.realtimeSinceStartup)
        {
            return;
        }

        stamp = Time.realtimeSinceStartup;

        targetMusicVolume = 0;
        bpm = 0;
        // Saves the outgoing playlist's position, advances the index with a wrap back to 1, and
        // resumes the incoming playlist's song at its cached time. songStartStamp is backdated by
        // that time, so a 180 s song resumed at 30 s auto-advances about 148.5 s later.
        onMusicVolumeTargeted = () =>
        {
            targetMusicVolume = 1;

            var playlist = playlists[currentPlaylist];
            playlist.songTimeCache = audioSourceMusic[0].time;

            audioSourceMusic[0].Stop();

            currentPlaylist++;
            if (currentPlaylist >= playlists.Count)
            {
                currentPlaylist = 1;
            }

            playlist = playlists[currentPlaylist];
            var song = playlist.songs[playlist.currentSong];

            audioSourceMusic[0].clip = song.clip;
            audioSourceMusic[0].time = playlist.songTimeCache;
            audioSourceMusic[0].Play();
            songStartStamp = Time.realtimeSinceStartup - playlist.songTimeCache;
            songEndDelay = 0;

            bpm = song.bpm;
        };

        PlaySound(Sound.musicSwitch2);
    }

    void PlayNextSong()
    {
        // While another swap is pending, no new fade is queued.
        if (onMusicVolumeTargeted != null)
        {
            return;
        }

        targetMusicVolume = 0;
        bpm = 0;
        onMusicVolumeTargeted = () =>
        {
            targetMusicVolume = 1;

            var playlist = playlists[currentPlaylist];
            // Song changes always start from the beginning, so the playlist's cached position is
            // dropped.
            playlist.songTimeCache = 0;

            audioSourceMusic[0].Stop();
            var song = playlist.songs[playlist.currentSong];
            audioSourceMusic[0].clip = song.clip;
            audioSourceMusic[0].Play();
            songStartStamp = Time.realtimeSinceStartup;
            songEndDelay = 0;

            bpm = song.bpm;
        };
    }

    //SFX
    public void PlaySound(int sound)
    {
        // The integer is cast to Sound; a value with no entry in soundsTypeMap makes the lookup
        // throw.
        PlaySound((Sound)sound);
    }

    public void PlaySound(Sound sound)
    {
        PlaySound(soundsTypeMap[sound]);
    }

    /// <summary>
    /// Uses the first source that is not playing, adding a new one when all are busy; volume is
    /// master*clip volume*0.8.
    /// </summary>
    public void PlaySound(SoundClip sound)
    {
        AudioSource source = null;

        for (int i = 0; i < audioSourceSound.Count; i++)
        {
            if (!audioSourceSound[i].isPlaying)
            {
                source = audioSourceSound[i];
                break;
            }
        }

        if (source == null)
        {
            source = gameObject.AddComponent<AudioSource>();
            audioSourceSound.Add(source);
        }

        source.volume = volume * sound.volume * .8f;
        source.clip = sound.clip;
        source.Play();
    }

    public void OnVolumeUp()
    {
        if (stamp + delay > Time.realtimeSinceStartup)
        {
            return;
        }

        stamp = Time.realtimeSinceStartup;

        volume += volumeStep;

        // Volume rises in 0.1 steps and is clamped at 1, and at the cap the border sound plays
        // instead.
        if (volume > 1)
        {
            volume = 1;
            UpdateVolume();

            PlaySound(volumeControlBorderSound);
        }
        else
        {
            UpdateVolume();

            PlaySound(volumeControlSound);
        }
    }

    public void OnVolumeDown()
    {
        if (stamp + delay > Time.realtimeSinceStartup)
        {
            return;
        }

        stamp = Time.realtimeSinceStartup;

        volume -= volumeStep;

        // At zero the volume is clamped and no feedback sound plays.
        if (volume <= 0)
        {
            volume = 0;
            UpdateVolume();
        }
        else
        {
            UpdateVolume();

            PlaySound(volumeControlSound);
        }
    }

    /// <summary>
    /// Static, so it reaches the manager through Get. It reapplies the music formula used by the
    /// fade, and sets effect sources by their clip's registered volume. Sources holding clips not
    /// in the sounds list keep their volume.
    /// </summary>
    static void UpdateVolume()
    {
        var manager = AudioManager.Get();

        foreach (var source in manager.audioSourceMusic)
        {
            source.volume = Math.Max(manager.volume * manager.currentMusicVolume * 0.8f, .001f);
        }

        foreach (var source in manager.audioSourceSound)
        {
            if (source.clip == null || !manager.soundsClipMap.ContainsKey(source.clip))
            {
                continue;
            }

            source.volume = manager.volume * manager.soundsClipMap[source.clip].volume * .8f;
        }
    }
}
