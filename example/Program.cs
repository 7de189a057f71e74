// The start: builds the scene, plays it with scripted input as a player would, and prints one line
// per job with what the game's code computed.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

var s = new Scene();
var wallMaterial = s.wall.GetComponent<Renderer>().material;
PlayerLoop.Run(1);
// Read after one second, before any input. The line from the camera object at (0, 2, -4) to the
// player's start at (0, .5, 0) crosses z = -2 at y = 1.25, inside the wall's box (y 0 to 1.5), and
// J13 labels this value as in the way.
var wallBlocked = wallMaterial.GetFloat("_Opacity");
var am = AudioManager.Get();
var music = am.audioSourceMusic[0];
string Song() => $"{music.clip.name} ({am.bpm} bpm)";
string Keys() => string.Join(" ", s.arc.GetComponent<LineRenderer>().widthCurve.keys.Select(k => $"{k.time:0.####}:{k.value}"));
var songs = new List<string>();

s.move.SetValue(new Vector2(0, 1));
am.OnStopPlay();
PlayerLoop.Run(1.5f);
songs.Add("on " + Song());
// localScale is a struct, so this keeps a copy taken while music plays, for J11 to set beside the
// final one.
var pulse = s.pulser.transform.localScale;
var arcPlaying = Keys();
// Two calls with no Run between them fall in the same frame.
am.OnNextSong();
am.OnNextSong();
PlayerLoop.Run(2);
songs.Add("next twice at once " + Song());
am.OnNextSong();
PlayerLoop.Run(2);
songs.Add("next " + Song());
var win = $"win screen {s.winScreen.activeSelf}, sheep win screen {s.winScreenSheep.activeSelf}, director {s.end.GetComponent<UnityEngine.Playables.PlayableDirector>().state}";
s.cancel.Perform();
am.OnPreviousSong();
PlayerLoop.Run(1);
s.move.SetValue(new Vector2(1, 0));
PlayerLoop.Run(1);
s.move.SetValue(new Vector2(0, 0));
PlayerLoop.Run(1);
songs.Add("previous " + Song());
// Each pass reads the song 1.1 s after the switch and then runs 0.9 s more, so the switches come 2
// s apart.
foreach (var _ in Enumerable.Range(0, 3))
{
    am.OnNextPlaylist();
    PlayerLoop.Run(1.1f);
    songs.Add($"playlist {Song()} from {music.time:F2} s");
    PlayerLoop.Run(.9f);
}
// Index 1 is Scene's "calm" playlist: two 5 s songs at 90 and 100 bpm.
var calm = am.playlists[1];
foreach (var _ in Enumerable.Range(0, 2))
{
    var (song, at) = (calm.currentSong, 0f);
    // Steps one frame at a time; at keeps the last play position seen before currentSong changed.
    // The loop ends only when currentSong changes.
    while (calm.currentSong == song) { at = music.time; PlayerLoop.Frame(); }
    songs.Add($"advanced at {at:F2} of {music.clip.length:F2} s");
}

var volumes = new List<string>();
foreach (var press in new Action[] { am.OnVolumeUp, am.OnVolumeUp, am.OnVolumeUp, am.OnVolumeUp, am.OnVolumeUp, am.OnVolumeUp, am.OnVolumeDown })
{
    press();
    // Skips as many sources as there are music sources and names the playing ones after them,
    // which takes the music sources to come first.
    var playing = am.gameObject.GetComponents<AudioSource>().Skip(am.audioSourceMusic.Count).Where(e => e.isPlaying);
    volumes.Add($"{am.volume:0.##} {string.Join("+", playing.Select(e => e.clip.name))}");
    PlayerLoop.Run(.2f);
}
var musicVolume = music.volume;
am.OnStopPlay();
PlayerLoop.Run(2.5f);
songs.Add($"off {string.Join(" + ", am.audioSourceMusic.Select(m => m.clip.name))}");

var p = s.player.transform;
Console.WriteLine($"J1 player: at {p.position}, heading {p.localEulerAngles.y:F1} deg, _PlayerPosition {Shader.GetGlobalVector("_PlayerPosition")}");
// Destroyed shards compare equal to null though the list still holds them; childCount counts those
// still under GlassShards.
Console.WriteLine($"J2 glass shards: {s.glassShards.childCount} of {s.shards.Count} left, {s.shards.Count(x => x == null)} picked up");
Console.WriteLine($"J3 end: {win}; after Cancel: {s.winScreen.activeSelf}, {s.winScreenSheep.activeSelf}");
Console.WriteLine($"J4 sheep: stump sheep {s.stumpSheep.activeSelf}, player sheep {s.playerSheep.activeSelf}, hasSheep {s.end.hasSheep}, stump collider {s.stump.GetComponent<Collider>().enabled}");
Console.WriteLine($"J5 stains: {s.stains.Count(x => x == null)} of {s.stains.Count} wiped");
var pondMaterials = s.pond.transform.parent.GetComponent<MeshRenderer>().materials;
Console.WriteLine($"J6 pond: water {pondMaterials[2].color} (dirt {s.pond.dirtColor}), others {pondMaterials[0].color}");
var nest = s.ants.target;
var antList = Enumerable.Range(0, nest.childCount).Select(nest.GetChild).ToList();
var walking = antList.Where(a => a.gameObject.activeSelf).ToList();
// Min throws on an empty sequence, so at least one ant must be active here.
Console.WriteLine($"J7 ants: {antList.Count} made, {walking.Count} walking, {antList.Count - walking.Count} in the pool; nearest to the nest {walking.Min(a => Vector3.Distance(a.position, nest.position)):F2} m, smallest scale {walking.Min(a => a.localScale.x):F2}");
// A destroyed trigger compares equal to null, yet the reference still reaches its cutscene field.
Console.WriteLine($"J8 cutscene: trigger gone {s.cutscene == null}, director {s.cutscene.cutscene.state}");
Console.WriteLine($"J9 music: {string.Join("; ", songs)}");
Console.WriteLine($"J10 volume: presses {string.Join(", ", volumes)}; music source {musicVolume:F2}");
Console.WriteLine($"J11 pulse: {pulse} while playing, {s.pulser.transform.localScale} with music off");
Console.WriteLine($"J12 volume arc: {s.arc.GetComponent<LineRenderer>().positionCount} points; width keys playing {arcPlaying}; off {Keys()}");
Console.WriteLine($"J13 wall: opacity {wallBlocked:F2} while in the way, {wallMaterial.GetFloat("_Opacity"):F2} once clear");
Console.WriteLine($"J14 floor: path {s.floor.pathTexture.color}, blurred {s.floor.blurredTexture.color}");
var mesh = s.grass.GetComponent<MeshFilter>().sharedMesh;
Console.WriteLine($"J15 grass: {mesh.name} {mesh.vertices.Length} vertices, {mesh.triangles.Length / 3} triangles, {mesh.normals.Length} normals, {mesh.uv.Length} uvs, bounds {mesh.bounds}");
var gravel = Enumerable.Range(0, s.gravel.transform.childCount).Select(i => s.gravel.transform.GetChild(i).localPosition).ToList();
// Single throws unless exactly one wire cube was recorded, the one drawn for the gravel in Scene.
var gizmo = Gizmos.wireCubes.Single();
Console.WriteLine($"J16 gravel: {gravel.Count} stones, x {gravel.Min(g => g.x):F2}..{gravel.Max(g => g.x):F2}, z {gravel.Min(g => g.z):F2}..{gravel.Max(g => g.z):F2}, y {gravel[0].y}; gizmo {gizmo.color} at {gizmo.center} size {gizmo.size}");
