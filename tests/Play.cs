using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// The stand-in keeps the engine's state in statics, so tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the example's scene and plays it as a player would.</summary>
static class Play
{
    public static Scene Start()
    {
        var scene = new Scene();
        PlayerLoop.Frame();
        return scene;
    }

    /// <summary>Turns the music on once the debounce allows it, and runs until the first song plays.</summary>
    public static AudioManager MusicOn()
    {
        PlayerLoop.Run(.2f);
        AudioManager.Get().OnStopPlay();
        PlayerLoop.Run(1.3f);
        return AudioManager.Get();
    }

    public static List<AudioSource> Effects(AudioManager manager) =>
        manager.gameObject.GetComponents<AudioSource>().Skip(manager.audioSourceMusic.Count).ToList();

    public static string[] Playing(AudioManager manager) => Effects(manager).Where(e => e.isPlaying).Select(e => e.clip.name).ToArray();
}
