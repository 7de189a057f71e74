using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;

/// <summary>One test a job, J1 to J16, on the example's scene.</summary>
public class JobTests
{
    [Fact]
    public void J1_MoveTurnsAndDrivesThePlayer()
    {
        var s = Play.Start();
        // The value stands in for a held stick. Run(1) plays 60 frames of 1/60 s, so the checks
        // read where one second of that input leaves the player.
        s.move.SetValue(new Vector2(1, 1));
        PlayerLoop.Run(1);
        var p = s.player.transform;
        Assert.InRange(p.localEulerAngles.y, 88, 92);
        Assert.InRange(Vector3.Distance(p.position, new Vector3(0, .5f, 0)), 1.5f, 2.5f);
        var global = Shader.GetGlobalVector("_PlayerPosition");
        // Only x, y and z of the global vector are compared, and they must equal the player's
        // position exactly.
        Assert.Equal(p.position, new Vector3(global.x, global.y, global.z));
    }

    [Fact]
    public void J2_AShardDriftsFasterWhenCloserAndIsPickedUp()
    {
        var s = Play.Start();
        var shard = s.shards[2];
        s.player.transform.position = new Vector3(2.4f, .5f, 8.5f);
        var x = new float[3];
        // Samples x before each of three frames. The shard must move in +x, and its second step
        // must be longer than the first, so its speed grows as the player gets closer.
        for (int i = 0; i < 3; i++) { x[i] = shard.transform.position.x; PlayerLoop.Frame(); }
        Assert.True(x[1] > x[0] && x[2] - x[1] > x[1] - x[0]);
        PlayerLoop.Run(1);
        // Compared with == because the engine's Object operator reports a destroyed object as null
        // while the reference is still set.
        Assert.True(shard == null);
        Assert.Equal(2, s.glassShards.childCount);
        // The pickup sound is looked for only among the effect sources, which Play.Effects takes
        // as the sources after the music layers.
        Assert.Contains(Play.Effects(AudioManager.Get()), e => e.clip.name == "glassBreak");
    }

    [Fact]
    public void J3_TheLastShardWinsAndCancelHidesTheScreen()
    {
        var s = Play.Start();
        UnityEngine.Object.Destroy(s.shards[0].gameObject);
        UnityEngine.Object.Destroy(s.shards[1].gameObject);
        // Destroyed objects leave only at the end of a frame, so a frame runs before the player is
        // put on the last shard.
        PlayerLoop.Frame();
        s.player.transform.position = s.shards[2].transform.position;
        PlayerLoop.Frame();
        // Without the sheep, the plain win screen shows and the sheep variant stays hidden;
        // GameRules checks the opposite case.
        Assert.True(s.winScreen.activeSelf);
        Assert.False(s.winScreenSheep.activeSelf);
        Assert.Equal(PlayState.Playing, s.end.GetComponent<PlayableDirector>().state);
        // Perform raises the performed event at once, so the screen can be checked without another
        // frame.
        s.cancel.Perform();
        Assert.False(s.winScreen.activeSelf);
    }

    [Fact]
    public void J4_ThePlayerTakesTheSheep()
    {
        var s = Play.Start();
        s.player.transform.position = s.stump.transform.position;
        PlayerLoop.Frame();
        Assert.False(s.stumpSheep.activeSelf);
        Assert.True(s.playerSheep.activeSelf);
        Assert.True(s.end.hasSheep);
        // Physics.Step skips disabled colliders, so a player still standing on the stump raises no
        // further trigger messages.
        Assert.False(s.stump.GetComponent<Collider>().enabled);
        Assert.Contains("sheep", Play.Playing(AudioManager.Get()));
    }

    [Fact]
    public void J5_ThePlayerWipesAStain()
    {
        var s = Play.Start();
        s.player.transform.position = s.stains[2].transform.position;
        PlayerLoop.Frame();
        Assert.True(s.stains[2] == null);
        // Only the touched stain goes; index 0 stands for one the player never reached.
        Assert.True(s.stains[0] != null);
    }

    [Fact]
    public void J6_ThePondMuddiesTenPercentEachStepThePlayerStays()
    {
        var s = Play.Start();
        var water = s.pond.transform.parent.GetComponent<MeshRenderer>().materials[2];
        var expected = water.color;
        s.player.transform.position = s.pond.transform.position;
        PlayerLoop.Frame(.02f);  // the step the player enters
        // Each later step is an OnTriggerStay that must pull the water ten percent toward
        // dirtColor. The expected value therefore lerps once per step: a channel going from 1
        // toward 0 gives .9, then .81, then .729.
        for (int i = 0; i < 3; i++) { PlayerLoop.Frame(.02f); expected = Color.Lerp(expected, s.pond.dirtColor, .1f); }
        // Compared as strings, so the check holds to the printed precision rather than to exact
        // floats.
        Assert.Equal(expected.ToString(), water.color.ToString());
        // Slot 1 of the same renderer must not follow, so only the water material in slot 2 is
        // muddied.
        Assert.NotEqual(expected.ToString(), s.pond.transform.parent.GetComponent<MeshRenderer>().materials[1].color.ToString());
    }

    [Fact]
    public void J7_AntsSpawnFacingTheNestAndWalkThere()
    {
        var s = Play.Start();
        var nest = s.ants.target;
        var first = nest.GetChild(0);
        // A fresh ant starts at the spawner's position, turned to a yaw of about 270.
        Assert.Equal(s.ants.transform.position, first.position);
        Assert.InRange(first.localEulerAngles.y, 269, 271);
        PlayerLoop.Run(1);
        // After one second the nest holds six ants, and the first has reached x of about 2.
        Assert.Equal(6, nest.childCount);
        Assert.InRange(first.position.x, 1.9f, 2.1f);
        float Left() => Vector3.Distance(first.position, nest.position);
        // Steps at most 600 frames until the first ant is within 1 of the nest. One more frame
        // follows, after which the ant must be shrinking.
        for (int i = 0; i < 600 && Left() >= 1; i++) PlayerLoop.Frame();
        PlayerLoop.Frame();
        Assert.True(first.localScale.x < 1);
        // The ant walks on until it is deactivated, which must happen between .25 and .3 from the
        // nest.
        for (int i = 0; i < 600 && first.gameObject.activeSelf; i++) PlayerLoop.Frame();
        Assert.InRange(Left(), .25f, .3f);
    }

    [Fact]
    public void J8_TheCutsceneTriggerPlaysOnce()
    {
        var s = Play.Start();
        s.player.transform.position = s.cutscene.transform.position;
        var director = s.cutscene.cutscene;
        PlayerLoop.Frame();
        Assert.Equal(PlayState.Playing, director.state);
        // The trigger object is destroyed on entry, which keeps the cutscene from playing a second
        // time.
        Assert.True(s.cutscene == null);
    }

    [Fact]
    public void J9_MusicStartsOnTheLoopsAndTurnsOnToPlaylistOne()
    {
        Play.Start();
        PlayerLoop.Frame();
        var am = AudioManager.Get();
        // Before the music is switched on, the two music layers play the loops, and both are set
        // to loop.
        Assert.Equal(new[] { "loop-bass", "loop-pad" }, am.audioSourceMusic.Select(m => m.clip.name));
        Assert.All(am.audioSourceMusic, m => Assert.True(m.isPlaying && m.loop));
        Play.MusicOn();
        Assert.Equal("calm-1", am.audioSourceMusic[0].clip.name);
        Assert.Equal(90, am.bpm);
        // Off again, every layer resumes where the loops were left.
        am.OnStopPlay();
        PlayerLoop.Run(1.2f);
        // Both layers must report the same play time to three decimals.
        Assert.Equal(am.audioSourceMusic[0].time, am.audioSourceMusic[1].time, 3);
    }

    [Fact]
    public void J10_VolumeStepsWithTheControlSoundAndEffectsPlay()
    {
        Play.Start();
        PlayerLoop.Run(1.2f);
        var am = AudioManager.Get();
        am.OnVolumeUp();
        // One press raises the volume from .5 to .6.
        Assert.Equal(.6f, am.volume, 4);
        Assert.Equal(new[] { "volume" }, Play.Playing(am));
        // The second music layer plays at .8 of the master volume: .6 × .8 = .48.
        Assert.Equal(.6f * .8f, am.audioSourceMusic[1].volume, 3);
        am.PlaySound(6);
        // The new effect is added after the control sound, which is still playing.
        Assert.Equal(new[] { "volume", "glassBreak" }, Play.Playing(am));
    }

    [Fact]
    public void J11_TheSpeakerPulsesAtTheBpmAndRestsWithoutMusic()
    {
        var s = Play.Start();
        var am = Play.MusicOn();
        var scale = s.pulser.transform.localScale;
        // The expected pulse is rebuilt from the same clock. It is one full sine per beat, so at
        // 90 bpm the argument grows by 3π each second, with a peak of .01 either way.
        var pulse = Mathf.Sin(Time.time * am.bpm / 30 * Mathf.PI) * .01f;
        // x and z swell while y shrinks by the same amount.
        Assert.Equal(new Vector3(1 + pulse, 1 - pulse, 1 + pulse), scale);
        Assert.NotEqual(Vector3.one, scale);
        am.OnStopPlay();
        PlayerLoop.Frame();
        // With the music off, one frame must bring the scale back to exactly one.
        Assert.Equal(Vector3.one, s.pulser.transform.localScale);
    }

    [Fact]
    public void J12_TheArcIsFullUpToTheMusicLevel()
    {
        var s = Play.Start();
        var line = s.arc.GetComponent<LineRenderer>();
        // Keys are rounded to four places. Together with the values they form a step: width 1 up
        // to .05 and 0 from .0501 on.
        Assert.Equal(new[] { 0, .05f, .0501f, 1 }, line.widthCurve.keys.Select(k => MathF.Round(k.time, 4)));
        Assert.Equal(new[] { 1f, 1, 0, 0 }, line.widthCurve.keys.Select(k => k.value));
        Play.MusicOn();
        PlayerLoop.Run(1);
        // A .2 sine at music volume .5 * .8 has an RMS of .057, times the sensitivity of 10.
        Assert.InRange(line.widthCurve.keys[1].time, .5f, .62f);
        // The arc is drawn with 50 points, running from x 2 to x -2.
        Assert.Equal(50, line.positionCount);
        Assert.Equal(new Vector3(2, 0, 0), line.GetPosition(0));
        Assert.Equal(new Vector3(-2, 0, 0), line.GetPosition(49));
    }

    [Fact]
    public void J13_AWallInTheWayFadesAndComesBackOnceClear()
    {
        var s = Play.Start();
        var material = s.wall.GetComponent<Renderer>().material;
        PlayerLoop.Run(1);
        // With the wall in the way at the start, its _Opacity sinks to .66 within a second. Once
        // the player moves to (0, .5, 5), it is back at 1 a second later.
        Assert.Equal(.66f, material.GetFloat("_Opacity"), 2);
        s.player.transform.position = new Vector3(0, .5f, 5);
        PlayerLoop.Run(1);
        Assert.Equal(1, material.GetFloat("_Opacity"), 2);
    }

    [Fact]
    public void J14_TheCleaningAreaIsCopiedIntoThePathAndBlurred()
    {
        var s = Play.Start();
        // Both textures start with the same colour. After the cleaning area turns green, one frame
        // must bring the path and the blurred texture to that green, because Graphics.Blit here
        // copies only the colour.
        Assert.Equal(s.floor.cleaningAreaTexture.color, s.floor.pathTexture.color);
        s.floor.cleaningAreaTexture.color = new Color(0, 1, 0);
        PlayerLoop.Frame();
        Assert.Equal(new Color(0, 1, 0), s.floor.pathTexture.color);
        Assert.Equal(new Color(0, 1, 0), s.floor.blurredTexture.color);
    }

    [Fact]
    public void J15_GenerateBuildsOneBladePerCell()
    {
        var s = new Scene();
        var mesh = s.grass.GetComponent<MeshFilter>().sharedMesh;
        // 2 × 2 tiles of size 1 at density 5: 10 × 10 cells of .2.
        Assert.Equal(300, mesh.vertices.Length);
        // The 100 cells give 300 vertices, so each blade is one triangle, with three indices,
        // normals and uvs per blade.
        Assert.Equal(300, mesh.triangles.Length);
        Assert.Equal(300, mesh.normals.Length);
        Assert.Equal(300, mesh.uv.Length);
        // The mesh bounds must reach about x -1 and top out between 1 and 1.2 in y.
        Assert.InRange(mesh.bounds.min.x, -1.1f, -.9f);
        Assert.InRange(mesh.bounds.max.y, 1, 1.2f);
    }

    [Fact]
    public void J16_GravelFillsTheAreaAndTheGizmoDrawsIt()
    {
        var s = Play.Start();
        var t = s.gravel.transform;
        // Twenty stones, each at local height .5 and within ±2 in x and ±1 in z, which is half the
        // gizmo's 4 by 2 size.
        Assert.Equal(20, t.childCount);
        Assert.All(Enumerable.Range(0, 20).Select(i => t.GetChild(i).localPosition), p =>
        {
            Assert.Equal(.5f, p.y);
            Assert.InRange(p.x, -2, 2);
            Assert.InRange(p.z, -1, 1);
        });
        // The first two stones must differ in rotation, so each stone gets its own turn.
        Assert.NotEqual(t.GetChild(0).rotation.eulerAngles, t.GetChild(1).rotation.eulerAngles);
        // Single also fails if more than one wire cube was drawn.
        Assert.Equal((Color.limeGreen, new Vector3(5, .5f, 0), new Vector3(4, 0, 2)), Gizmos.wireCubes.Single());
    }
}
