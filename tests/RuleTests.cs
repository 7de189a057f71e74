/*
 * Pins down the branches the jobs rest on. AudioManagerRules covers how the manager is fetched and
 * the tenth-of-a-second debounce on presses. It also covers song and playlist wrapping, volume
 * limits, how sound entries are read, how effect sources are reused and when songs advance.
 * GameRules covers the win screens, a second touch of the stump, a body on another layer and the
 * ant pool. Many tests begin with Play.MusicOn, which waits out the debounce before switching the
 * music on.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules and branches of AudioManager that the music and effect jobs rest on.</summary>
public class AudioManagerRules
{
    [Fact]
    public void TheFirstGetSpawnsThePrefabAndReturnsNull()
    {
        // Get spawns the manager on its first call but returns null then; every later call must
        // give the same instance.
        new Scene();
        Assert.Null(AudioManager.Get());
        Assert.NotNull(AudioManager.Get());
        Assert.Same(AudioManager.Get(), AudioManager.Get());
    }

    [Fact]
    public void APressWithinATenthOfASecondIsIgnored()
    {
        Play.Start();
        var am = Play.MusicOn();
        // The second press comes with no frame in between, inside the tenth of a second, so the
        // song index moves only once.
        am.OnNextSong();
        am.OnNextSong();
        Assert.Equal(1, am.playlists[1].currentSong);
    }

    [Fact]
    public void NextAndPreviousSongWrapBothWays()
    {
        Play.Start();
        var am = Play.MusicOn();
        var seen = new List<int>();
        foreach (var press in new System.Action[] { am.OnNextSong, am.OnNextSong, am.OnPreviousSong })
        {
            press();
            seen.Add(am.playlists[1].currentSong);
            // Running .2 s between presses keeps each press clear of the debounce.
            PlayerLoop.Run(.2f);
        }
        // Next from 1 wraps to 0, and previous from 0 wraps back to 1, so playlist 1 holds two
        // songs.
        Assert.Equal(new[] { 1, 0, 1 }, seen);
    }

    [Fact]
    public void NextPlaylistWrapsToPlaylistOneAndResumesWhereItWasLeft()
    {
        Play.Start();
        var am = Play.MusicOn();
        var music = am.audioSourceMusic[0];
        var clips = new List<string>();
        for (int i = 0; i < 3; i++)
        {
            am.OnNextPlaylist();
            PlayerLoop.Run(2);
            clips.Add(music.clip.name);
        }
        // Three presses go through drive and night and come back round to calm.
        Assert.Equal(new[] { "drive-1", "night-1", "calm-1" }, clips);
        // Left about 2.1 s into calm-1; back on it for 1 s since.
        var left = am.playlists[1].songTimeCache;
        Assert.InRange(left, 2, 2.3f);
        // The music time must equal the cached time plus one second, within .05, so the song
        // resumed rather than restarted.
        Assert.Equal(left + 1, music.time, .05f);
    }

    [Fact]
    public void VolumeStopsAtOneWithTheBorderSoundAndAtZeroSilently()
    {
        Play.Start();
        PlayerLoop.Run(1);
        var am = AudioManager.Get();
        am.volume = .95f;
        am.OnVolumeUp();
        // A step of .1 would take .95 past 1, so the volume is held at 1 and the border sound
        // plays instead of the volume sound.
        Assert.Equal(1, am.volume);
        Assert.Equal(new[] { "volume-border" }, Play.Playing(am));
        // Waits out the debounce before the next press.
        PlayerLoop.Run(.2f);
        am.volume = .05f;
        am.OnVolumeDown();
        Assert.Equal(0, am.volume);
        // Going from .05 down to 0 plays no sound, and every music layer is left at .001 rather
        // than 0.
        Assert.Empty(Play.Playing(am));
        Assert.All(am.audioSourceMusic, m => Assert.Equal(.001f, m.volume));
    }

    [Fact]
    public void AwakeSkipsAnEntryWithNoTypeOrARepeatedTypeOrClip()
    {
        var s = new Scene();
        var (b, c) = (Scene.Tone("b", .2f), Scene.Tone("c", .2f));
        // None is skipped, and the first sheep entry is kept with clip b. The second sheep entry
        // repeats a type and is skipped, and catMeow is skipped for reusing clip b.
        s.audioPrefab.sounds = new()
        {
            new() { type = AudioManager.Sound.None, clip = Scene.Tone("a", .2f) },
            new() { type = AudioManager.Sound.sheep, clip = b },
            new() { type = AudioManager.Sound.sheep, clip = c },
            new() { type = AudioManager.Sound.catMeow, clip = b },
        };
        // The list is edited before the first Get spawns the prefab, so Awake reads the edited
        // list; the second Get returns the instance.
        AudioManager.Get();
        var am = AudioManager.Get();
        am.PlaySound(AudioManager.Sound.sheep);
        Assert.Equal(new[] { "b" }, Play.Playing(am));
        // Sounds left out of the table throw KeyNotFoundException when played.
        Assert.Throws<KeyNotFoundException>(() => am.PlaySound(AudioManager.Sound.None));
        Assert.Throws<KeyNotFoundException>(() => am.PlaySound(AudioManager.Sound.catMeow));
    }

    [Fact]
    public void PlaySoundReusesAnIdleSourceAndAddsOneWhenAllPlay()
    {
        Play.Start();
        var am = AudioManager.Get();
        am.PlaySound(AudioManager.Sound.sheep);
        am.PlaySound(AudioManager.Sound.catMeow);
        // Two sounds played together need two effect sources.
        Assert.Equal(2, Play.Effects(am).Count);
        PlayerLoop.Run(.3f);
        // After .3 s both sources are idle, so the explosion reuses one and no third source is
        // added.
        am.PlaySound(AudioManager.Sound.explosion);
        Assert.Equal(2, Play.Effects(am).Count);
        Assert.Equal(new[] { "explosion" }, Play.Playing(am));
    }

    [Fact]
    public void ASongAdvancesOneAndAHalfSecondsBeforeItsEnd()
    {
        Play.Start();
        var am = Play.MusicOn();
        var playlist = am.playlists[1];
        float at = 0;
        // The first song counts the time the music was off; the second runs from its own start.
        foreach (var song in new[] { 0, 1 })
            while (playlist.currentSong == song) { at = am.audioSourceMusic[0].time; PlayerLoop.Frame(); }
        // The last time read before the switch must be 3.5 s, a 5 s song less 1.5 s, within about
        // two frames of 1/60 s.
        Assert.Equal(5 - 1.5f, at, 1 / 30f);
    }

    [Fact]
    public void ASongPickedOrSwitchedToAfterTheMusicWasOffAdvancesOnTime()
    {
        Play.Start();
        var am = Play.MusicOn();
        foreach (var pick in new System.Action[] { am.OnNextSong, am.OnNextPlaylist })
        {
            // Music goes off for 3 s, then on for 2 s, then comes the pick. The new song must
            // still switch 1.5 s before its 5 s end, however long the music was off.
            am.OnStopPlay();
            PlayerLoop.Run(3);
            am.OnStopPlay();
            PlayerLoop.Run(2);
            pick();
            PlayerLoop.Run(1.2f);
            float at = 0;
            // Reads the first layer's time each frame until bpm is no longer positive; the last
            // read is the switch point.
            while (am.bpm > 0) { at = am.audioSourceMusic[0].time; PlayerLoop.Frame(); }
            Assert.Equal(5 - 1.5f, at, 1 / 30f);
            PlayerLoop.Run(1.2f);
        }
    }
}

/// <summary>The rules of the pickups, the end and the ants.</summary>
public class GameRules
{
    [Fact]
    public void NoWinWhileMoreThanOneShardIsLeftAndTheSheepVariantAfterTheSheep()
    {
        var s = Play.Start();
        // The sheep is taken first; then one shard is removed and another picked, which leaves one
        // shard.
        s.player.transform.position = s.stump.transform.position;
        PlayerLoop.Frame();
        UnityEngine.Object.Destroy(s.shards[1].gameObject);
        PlayerLoop.Frame();
        s.player.transform.position = s.shards[0].transform.position;
        PlayerLoop.Frame();
        Assert.Equal(1, s.glassShards.childCount);
        // With one shard still there, neither screen shows.
        Assert.False(s.winScreenSheep.activeSelf || s.winScreen.activeSelf);
        s.player.transform.position = s.shards[2].transform.position;
        PlayerLoop.Frame();
        // Picking the last shard after the sheep shows only the sheep variant, and cancel hides
        // it.
        Assert.True(s.winScreenSheep.activeSelf);
        Assert.False(s.winScreen.activeSelf);
        s.cancel.Perform();
        Assert.False(s.winScreenSheep.activeSelf);
    }

    [Fact]
    public void ASecondTouchOfTheStumpDoesNothing()
    {
        var s = Play.Start();
        s.player.transform.position = s.stump.transform.position;
        PlayerLoop.Frame();
        // The sheep is put back by hand. The second touch must leave it on, because the first
        // touch disabled the stump's collider.
        s.stumpSheep.SetActive(true);
        s.player.transform.position = Vector3.zero;
        PlayerLoop.Frame();
        s.player.transform.position = s.stump.transform.position;
        PlayerLoop.Frame();
        Assert.True(s.stumpSheep.activeSelf);
    }

    [Fact]
    public void ABodyOnAnotherLayerLeavesStainsAndShards()
    {
        var s = Play.Start();
        var body = new GameObject("Crate");
        body.AddComponent<Rigidbody>();
        // The 1 × 1 × 3 box centred at z 5.5 spans z 4 to 7 and has a body, so Physics.Step pairs
        // it with any trigger it overlaps. The stains and the first shard must still be there
        // after the frame.
        body.AddComponent<BoxCollider>().size = new Vector3(1, 1, 3);
        body.transform.position = new Vector3(0, .5f, 5.5f);
        PlayerLoop.Frame();
        Assert.True(s.stains[0] != null && s.stains[1] != null && s.shards[0] != null);
    }

    [Fact]
    public void AnAntBackInThePoolIsReused()
    {
        var s = Play.Start();
        var ant = s.ants.target.GetChild(0).gameObject;
        s.player.transform.position = ant.transform.position;
        // Touching the ant sends it back to the pool, deactivated.
        PlayerLoop.Frame();
        Assert.False(ant.activeSelf);
        s.player.transform.position = Vector3.zero;
        PlayerLoop.Run(.2f);
        // Within .2 s the same object is active again and the nest still holds one ant, so the
        // pool reused it.
        Assert.True(ant.activeSelf);
        Assert.Equal(1, s.ants.target.childCount);
    }

    [Fact]
    public void AnAntInsideTheSuckRangeMovesToThePlayer()
    {
        var s = Play.Start();
        var ant = s.ants.target.GetChild(0);
        s.player.transform.position = ant.position + new Vector3(0, 0, 2);
        PlayerLoop.Frame();
        // One frame later the ant has gained .01 to .1 in z toward the player, while x stays at 3.
        Assert.InRange(ant.position.z - 14, .01f, .1f);
        Assert.Equal(3, ant.position.x, .001f);
    }
}
