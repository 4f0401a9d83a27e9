/*
 * Drives the track editor and the menu map through the Play harness. OpenEditor lets the generated
 * track run 300 frames, opens the menu with m and clicks CreationSwitch. After that, scroll moves
 * the chosen block, mouse 2 places it, mouse 1 undoes and choose picks a block type, while the
 * editor writes its track code to SeedOutput. The tests check that this code reloads as the same
 * track, that undo, the finish and scrolling have limits, that shift+R leaves and resets the
 * editor, and how the minimap camera frames the track in the menu.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
    static Play OpenEditor()
    {
        var play = new Play("--random", "1");
        play.Run("frames 300", "key m", "click EditorSwitch CreationSwitch", "frames 3");
        return play;
    }

    static string Code => Play.Get<InputField>("SeedOutput").text;

    [Fact]
    public void EditorBuildsACodeThatLoadsAsTheSameTrack()
    {
        var play = OpenEditor();
        Assert.False(Play.Obj("PrimaryCanvas").activeInHierarchy);
        Assert.True(Play.Obj("SecondaryCanvas").activeInHierarchy && Play.Obj("EditorCamera").activeInHierarchy && Play.Obj("TrackCreation").activeInHierarchy);
        Assert.False(Play.Get<AllWayPoints>("Precalculate").CanSpawnCar);
        // A fresh editor holds only the start, written with a trailing space.
        Assert.Equal("ST ", Code);
        play.Run("scroll 1", "scroll 1", "mouse 2", "choose BlockType 1", "scroll 1", "scroll 1", "mouse 2", "scroll 1", "mouse 2");
        // Two scrolls then a place give TL; after choosing type 1, two scrolls give CR and one
        // more gives FI, and placing the finish appends RT0 and TD1.
        Assert.Equal("ST TL CR FI RT0 TD1", Code);
        var placed = Play.Obj("RoomParent").transform.Cast<Transform>().Where(t => t.gameObject.activeInHierarchy).Select(t => t.position).ToList();
        // Dragging turns the editor camera to a yaw of 10 degrees, and 20 frames of held scroll
        // bring the zoom camera to -28 on its local z, while the camera centres on the preview
        // block.
        play.Run("drag 2 0", "scroll 1 held", "frames 20");
        Assert.Equal(10, Play.Obj("EditorCamera").transform.eulerAngles.y, 1);
        Assert.Equal(-28, Play.Obj("ZoomableCamera").transform.localPosition.z);
        Assert.Equal(Play.Get<TrackCreation>("TrackCreation").PreviewBlock.GetComponentInChildren<Renderer>().bounds.center, Play.Obj("EditorCamera").transform.position);
        play.Run("key m", "frames 2");
        Assert.True(Play.Obj("PrimaryCanvas").activeInHierarchy);
        Assert.False(Play.Obj("TrackCreation").activeInHierarchy);
        play.Run("type SeedInput " + Code, "click Precalculate ManualSeed", "frames 50");
        var loaded = new[] { Play.Obj("StartingLine").transform.position }.Concat(Play.Obj("RoomParent").transform.Cast<Transform>().Select(t => t.position));
        // Only the first three positions, start, TL and CR, are compared with the reloaded track.
        Assert.Equal(placed.Take(3), loaded.Take(3));
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void UndoKeepsTheStartAndTheFinishEndsPlacing()
    {
        var play = OpenEditor();
        play.Run("mouse 2", "mouse 1", "mouse 1", "mouse 1");
        Assert.Equal("ST ", Code);
        // Undo stops at the start: three undos after one placement leave the start's code and one
        // spawned block.
        Assert.Single(Play.Get<TrackCreation>("TrackCreation").SpawnedBlocks);
        play.Run("click TrackCreation TimeChange", "choose BlockType 6", "scroll 1", "mouse 2", "scroll -1", "mouse 2");
        Assert.Equal("ST FI RT0 TD2", Code);
        // TimeChange turns TD1 into TD2; after the finish, the scroll -1 leaves BlockIndex at 1
        // and the last place adds nothing.
        Assert.Equal(1, Play.Get<TrackCreation>("TrackCreation").BlockIndex);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void ScrollingStopsAtBothEnds()
    {
        var play = OpenEditor();
        var editor = Play.Get<TrackCreation>("TrackCreation");
        play.Run("scroll -1");
        Assert.Equal(0, editor.BlockIndex);
        play.Run("scroll 1", "scroll 1", "scroll 1", "scroll 1", "scroll 1", "scroll 1");
        // Six steps from index 0 reach the last entry only if EveryBlock has at most seven, since
        // scrolling stops at the end.
        Assert.Equal(editor.EveryBlock.Count - 1, editor.BlockIndex);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void ShiftRLeavesTheEditorAndResetsIt()
    {
        var play = OpenEditor();
        play.Run("mouse 2", "key left shift+r", "frames 2");
        Assert.False(Play.Get<CreationEnabler>("EditorSwitch").TCratorSwitch);
        Assert.True(Play.Obj("PrimaryCanvas").activeInHierarchy);
        // The reset leaves Seed as a single space.
        Assert.Equal(new[] { " " }, Play.Get<TrackCreation>("TrackCreation").Seed);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void MenuShowsTheTrackAndHidesBackToTheMinimap()
    {
        var play = new Play("--random", "1");
        play.Run("frames 300", "key m", "frames 100");
        var ids = Object.FindObjectsOfType<ObjectID>();
        Vector3 first = ids[0].transform.position, last = ids[^1].transform.position;
        var camera = Play.Get<Camera>("SpawnerCamera");
        Assert.True(Play.Obj("MenuCanvas").activeInHierarchy && Cursor.visible);
        Assert.Equal(1, camera.rect.width, 2);
        // In the menu the map camera fills the width, its size equals the distance from the first
        // to the last ObjectID found, and it sits midway between them looking straight down.
        Assert.Equal(Vector3.Distance(first, last), camera.orthographicSize, 0);
        Assert.Equal((first.x + last.x) / 2, camera.transform.position.x, 0);
        Assert.Equal(90, camera.transform.eulerAngles.x, 1);
        play.Run("key m", "frames 100");
        Assert.False(Play.Obj("MenuCanvas").activeInHierarchy || Cursor.visible);
        // Back in play it returns to a quarter-width view of size 100 that follows the main
        // camera's z.
        Assert.Equal(0.25f, camera.rect.width, 2);
        Assert.Equal(100, camera.orthographicSize, 1);
        Assert.Equal(Camera.main.transform.position.z, camera.transform.position.z, 1);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void MenuSizeIsKeptWithin100And1100()
    {
        var play = new Play("--random", "1");
        play.Run("type SeedInput ST S1 FI TD1", "click Precalculate ManualSeed", "frames 20", "key m", "frames 100");
        // On this three-piece track the first-to-last distance is below 100, so the size is held
        // at the lower bound.
        Assert.Equal(100, Play.Get<Camera>("SpawnerCamera").orthographicSize);
    }
}
