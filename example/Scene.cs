// The host's part: builds the one scene of the game, with the values and wiring that the editor
// would have saved, on the stand-in for the Unity engine in stubs/.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.InputSystem;
using UnityEngine.Playables;

public class Scene
{
    public readonly GameObject root;
    public readonly PlayerController player;
    public readonly InputAction move, cancel;
    public readonly Transform glassShards;
    public readonly List<GlassShard> shards = new();
    public readonly EndManager end;
    public readonly GameObject winScreen, winScreenSheep, stumpSheep, playerSheep;
    public readonly SheepStump stump;
    public readonly List<Stain> stains = new();
    public readonly Pond pond;
    public readonly AntSpawner ants;
    public readonly CutsceneTrigger cutscene;
    public readonly RythmPulser pulser;
    public readonly AudioVolumeArc arc;
    public readonly CameraToPlayerWallDitherCast cameraCast;
    public readonly WallDitherController wall;
    public readonly FloorRenderer floor;
    public readonly GrassGenerator grass;
    public readonly GravelSpawner gravel;
    public readonly AudioManager audioPrefab;

    public Scene()
    {
        PlayerLoop.Reset();
        // Seed 1 makes the Random draws repeat from run to run.
        UnityEngine.Random.InitState(1);
        root = new GameObject("Scene");
        // The root stays inactive while fields are wired, so activeInHierarchy is false below it.
        // The constructor's last step activates it, and SetActive then passes it to
        // PlayerLoop.Awaken.
        root.SetActive(false);

        player = Add<PlayerController>("Player", new(0, .5f, 0), new(1, 1, 1), false, 8);
        player.moveSpeed = 150;
        player.rotationSpeed = 90;
        player.gameObject.AddComponent<Rigidbody>();
        playerSheep = Make("PlayerSheep", new(0, .7f, 0), player.transform);
        playerSheep.SetActive(false);

        cameraCast = Add<CameraToPlayerWallDitherCast>("Camera", new(0, 2, -4));
        cameraCast.player = player.transform;
        // Bit 9 set (1 << 9 = 512), matching the layer 9 that the wall is put on below.
        cameraCast.wallLayer = 1 << 9;
        // Box 4 × 1.5 × 0.2 centred at (0, .75, -2), so it spans y 0 to 1.5 between the camera and
        // the player.
        wall = Add<WallDitherController>("Wall", new(0, .75f, -2), new(4, 1.5f, .2f), false, 9);
        wall.gameObject.AddComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "Wall" } };

        end = Add<EndManager>("EndManager", Vector3.zero);
        end.gameObject.AddComponent<PlayableDirector>();
        end.winScreen = winScreen = Make("WinScreen", Vector3.zero);
        end.winScreenSheep = winScreenSheep = Make("WinScreenSheep", Vector3.zero);
        winScreen.SetActive(false);
        winScreenSheep.SetActive(false);

        stump = Add<SheepStump>("SheepStump", new(0, .5f, 3), new(1, 1, 1), true);
        stump.stumpSheep = stumpSheep = Make("StumpSheep", new(0, .7f, 0), stump.transform);
        stump.playerSheep = playerSheep;
        stump.endManager = end;

        // stains.Count is read before Add appends, so z grows by .5 per stain: (0, .5, 4.5), (0,
        // .5, 5) and (3, .5, 5.5).
        foreach (var x in new[] { 0, 0, 3f })
            stains.Add(Add<Stain>("Stain", new(x, .5f, 4.5f + stains.Count * .5f), new(.5f, .5f, .5f), true));

        end.glassShards = glassShards = Make("GlassShards", Vector3.zero).transform;
        foreach (var position in new Vector3[] { new(0, .5f, 6.5f), new(0, .5f, 7.5f), new(1.2f, .5f, 8.5f) })
        {
            // Shards are children of GlassShards, so its childCount tells how many remain.
            var shard = Add<GlassShard>("GlassShard", position, new(.2f, .2f, .2f), true, 0, glassShards);
            shard.suckRange = 1.5f;
            // Each shard gets its own event with two listeners: the end check and the glass-break
            // sound, passed by its int value.
            shard.onPickup = new UnityEvent();
            shard.onPickup.AddListener(end.CheckEnd);
            shard.onPickup.AddListener(() => AudioManager.Get().PlaySound((int)AudioManager.Sound.glassBreak));
            shards.Add(shard);
        }

        var pondArea = Make("PondArea", new(0, 0, 11));
        // Order matters: index 2 is the water material, which Program reads beside Ground at index
        // 0.
        pondArea.AddComponent<MeshRenderer>().sharedMaterials = new[]
            { new Material { name = "Ground" }, new Material { name = "Rim" }, new Material { name = "Water", color = new(.2f, .5f, .9f) } };
        // Child of PondArea, whose transform is unrotated and unscaled, so the pond sits at (0,
        // .5, 11).
        pond = Add<Pond>("Pond", new(0, .5f, 0), new(3, 1, 2), true, 0, pondArea.transform);
        pond.dirtColor = new(.35f, .25f, .1f);

        // A template kept out of the scene; Instantiate makes copies of it, each with a .2 m
        // trigger box.
        var antPrefab = GameObject.CreatePrefab("Ant");
        antPrefab.AddComponent<BoxCollider>().size = new(.2f, .2f, .2f);
        antPrefab.GetComponent<BoxCollider>().isTrigger = true;
        antPrefab.AddComponent<Ant>();
        ants = Add<AntSpawner>("AntSpawner", new(3, .5f, 14));
        ants.target = Make("AntNest", new(-3, .5f, 14)).transform;
        ants.antPrefab = antPrefab;

        cutscene = Add<CutsceneTrigger>("CutsceneTrigger", new(0, .5f, 17), new(2, 1, .5f), true);
        cutscene.cutscene = Make("Cutscene", Vector3.zero).AddComponent<PlayableDirector>();

        pulser = Add<RythmPulser>("Speaker", new(2, 0, 0));
        arc = Add<AudioVolumeArc>("VolumeArc", new(0, 3, 0));

        floor = Add<FloorRenderer>("Floor", Vector3.zero);
        floor.cleaningAreaTexture = new RenderTexture(256, 256, 0) { color = new(.5f, .5f, .5f) };
        floor.pathTexture = new RenderTexture(256, 256, 0) { color = new(1, 0, 0) };
        floor.blurredTexture = new RenderTexture(256, 256, 0);
        floor.blitMaterial = new Material { name = "Blit" };
        floor.blurMaterial = new Material { name = "Blur" };

        grass = Add<GrassGenerator>("Grass", Vector3.zero);
        grass.tileCount = new Vector2Int(2, 2);
        grass.tileSize = 1;
        grass.Generate();

        gravel = Add<GravelSpawner>("GravelSpawner", new(5, 0, 0));
        gravel.gravelPrefab = GameObject.CreatePrefab("Gravel");
        gravel.count = 20;
        gravel.spawnArea = new Rect(0, 0, 4, 2);
        // Called once, for the gravel object; Program expects exactly one wire cube from it.
        PlayerLoop.DrawGizmosSelected(gravel.gameObject);

        audioPrefab = GameObject.CreatePrefab("AudioManager").AddComponent<AudioManager>();
        // Index 0 is "off", with 2 s loops at bpm 0. Each other playlist holds two 5 s songs, and
        // index 1 is the calm list Program watches.
        audioPrefab.playlists.Add(Playlist("off", 2, ("loop-bass", 0), ("loop-pad", 0)));
        audioPrefab.playlists.Add(Playlist("calm", 5, ("calm-1", 90), ("calm-2", 100)));
        audioPrefab.playlists.Add(Playlist("drive", 5, ("drive-1", 120), ("drive-2", 128)));
        audioPrefab.playlists.Add(Playlist("night", 5, ("night-1", 70), ("night-2", 75)));
        // [1..] drops the first Sound value; each other value gets a 0.2 s tone named after it.
        foreach (var sound in Enum.GetValues<AudioManager.Sound>()[1..])
            audioPrefab.sounds.Add(new() { type = sound, clip = Tone(sound.ToString(), .2f) });
        audioPrefab.volumeControlSound = new() { clip = Tone("volume", .1f) };
        audioPrefab.volumeControlBorderSound = new() { clip = Tone("volume-border", .1f) };
        // Puts the prefab at the path a Resources.Load call would ask for.
        Resources.Add("Audio/AudioManager", audioPrefab.gameObject);

        root.SetActive(true);
        move = InputSystem.actions.FindAction("Move");
        cancel = InputSystem.actions.FindAction("Cancel");
    }

    /// <summary>
    /// Without a parent the object goes under root. SetParent with false keeps the given
    /// localPosition relative to the parent.
    /// </summary>
    GameObject Make(string name, Vector3 position, Transform parent = null)
    {
        var g = new GameObject(name);
        g.transform.SetParent(parent ?? root.transform, false);
        g.transform.localPosition = position;
        return g;
    }

    /// <summary>
    /// Wraps Make: sets the layer and adds a BoxCollider only when box is given, as a trigger if
    /// asked. It then adds the T component and returns it.
    /// </summary>
    T Add<T>(string name, Vector3 position, Vector3? box = null, bool trigger = false, int layer = 0, Transform parent = null) where T : Component
    {
        var g = Make(name, position, parent);
        g.layer = layer;
        if (box is Vector3 size)
        {
            var collider = g.AddComponent<BoxCollider>();
            collider.size = size;
            collider.isTrigger = trigger;
        }
        return g.AddComponent<T>();
    }

    /// <summary>
    /// Each song is a tone of the given seconds at amplitude .2, pitched from its name.
    /// </summary>
    static AudioManager.MusicPlaylist Playlist(string name, float seconds, params (string name, float bpm)[] songs)
    {
        var playlist = new AudioManager.MusicPlaylist { name = name };
        foreach (var song in songs) playlist.songs.Add(new() { clip = Tone(song.name, seconds, .2f), bpm = song.bpm });
        return playlist;
    }

    /// <summary>A sine tone at 8 kHz, the pitch taken from the name.</summary>
    public static AudioClip Tone(string name, float seconds, float amplitude = .5f)
    {
        const int rate = 8000;
        // seconds × 8000 samples, truncated: 5 s gives 40000 samples and 0.1 s gives 800.
        var data = new float[(int)(seconds * rate)];
        // Pitch rises 40 Hz per character: "calm-1" has 6 characters, so 200 + 240 = 440 Hz;
        // "loop-bass" gives 560 Hz.
        var hz = 200 + name.Length * 40;
        for (int i = 0; i < data.Length; i++) data[i] = amplitude * MathF.Sin(2 * MathF.PI * hz * i / rate);
        var clip = AudioClip.Create(name, data.Length, 1, rate, false);
        clip.SetData(data, 0);
        return clip;
    }
}
