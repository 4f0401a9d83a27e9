/*
 * Checks the track PreCalculate builds from a random seed: the pieces under RoomParent, the
 * space-separated code in Seed, and the settings that change it. Each piece's GOID is one token of
 * the code, the first is ST and the last piece FI, and a final TD1 or TD2 token follows. The room
 * count is set through the RoomCount field and SetMaxRooms, and left shift+R rebuilds the track.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TrackTests
{
    /// <summary>
    /// Tokens the tests treat as flat pieces; HT and the H turns are outside this set.
    /// </summary>
    static string[] Flat = { "ST", "S1", "S2", "S3", "S4", "S5", "CR", "DR", "TL", "TR" };

    [Fact]
    public void RandomTrackIsChainedAndItsCodeRunsFromStartToFinish()
    {
        var play = new Play("--random", "1");
        play.Run("frames 300");
        var pre = Play.Get<PreCalculate>("Precalculate");
        var pieces = Play.Obj("RoomParent").transform.Cast<Transform>().ToList();
        // Each piece must start at the previous piece's SnapPoint, so the chain has no gaps.
        for (int i = 1; i < pieces.Count; i++)
            Assert.Equal(pieces[i - 1].Find("SnapPoint").position, pieces[i].position);
        var code = pre.Seed.Split(' ');
        Assert.True(pre.GeneratedSeed);
        // With MaxRooms at 50 that is 51 pieces; the code has one token per piece plus the final
        // light token.
        Assert.Equal(pre.MaxRooms + 1, pieces.Count);
        Assert.Equal(pieces.Select(p => p.GetComponent<ObjectID>().GOID), code.Take(pieces.Count));
        Assert.Equal(new[] { "ST", "FI" }, new[] { code[0], code[pieces.Count - 1] });
        Assert.Equal(pre.Seed, Play.Get<InputField>("SeedResult").text);
        Assert.Contains(code.Last(), new[] { "TD1", "TD2" });
        // TD2 goes with Light2 active and TD1 with Light1, never both.
        Assert.Equal(code.Last() == "TD2", Play.Obj("Light2").activeInHierarchy);
        Assert.Equal(code.Last() == "TD1", Play.Obj("Light1").activeInHierarchy);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void RoomCountAndShiftRGiveANewTrackOfThatLength()
    {
        var play = new Play("--random", "2");
        play.Run("frames 300");
        var oldStart = Play.Obj("StartingLine");
        play.Run("type RoomCount 12", "click Precalculate SetMaxRooms", "key left shift+r", "frames 300");
        var code = Play.Get<PreCalculate>("Precalculate").Seed.Split(' ');
        // Unity's bool conversion is false for a destroyed object, so the rebuild removed the old
        // StartingLine.
        Assert.False(oldStart);
        // With RoomCount 12 the code holds 13 piece tokens and a light token, 14 in all, with FI
        // at index 12.
        Assert.Equal(13, code.Length - 1);
        Assert.Equal("FI", code[12]);
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void RestartNeedsACodeAndMaxRoomsANumber()
    {
        var play = new Play("--random", "3");
        var start = Play.Obj("RoomParent").transform.GetChild(0).gameObject;
        // A non-numeric count leaves MaxRooms at 50, and with no code entered the restart keeps
        // the same first piece.
        play.Run("type RoomCount twelve", "click Precalculate SetMaxRooms", "key left shift+r", "frames 1");
        Assert.Equal(50, Play.Get<PreCalculate>("Precalculate").MaxRooms);
        Assert.True(start);
        Assert.Same(start, Play.Obj("RoomParent").transform.GetChild(0).gameObject);
    }

    [Fact]
    public void FlatPiecesEndInTheHillTransitionAndTurnsAlternate()
    {
        for (int seed = 1; seed <= 6; seed++)
        {
            var play = new Play("--random", seed.ToString());
            play.Run("type RoomCount 16", "click Precalculate SetMaxRooms", "frames 120");
            // Drops the light token, leaving 17 piece tokens for 16 rooms.
            var code = Play.Get<PreCalculate>("Precalculate").Seed.Split(' ').SkipLast(1).ToArray();
            Assert.Equal(17, code.Length);
            // Piece MaxRooms - 1 flat: it is followed by AllStraightRooms[7], and the slopped piece ends in the finish.
            if (Flat.Contains(code[^3])) Assert.Equal("HT", code[^2]);
            // The piece right before FI is never flat, for any of the six seeds.
            Assert.DoesNotContain(code[^2], Flat);
            // TL and HL count as left and TR and HR as right; consecutive turns must differ, so
            // the track never turns the same way twice in a row.
            var turns = code.Where(g => g == "TL" || g == "HL" || g == "TR" || g == "HR").Select(g => g.EndsWith("L")).ToList();
            for (int i = 1; i < turns.Count; i++) Assert.NotEqual(turns[i - 1], turns[i]);
        }
        // A flat piece already past MaxRooms - 1, as when the count is lowered while the track grows, ends it.
        var lowered = new Play("--random", "3");
        // For seed 3, lowering the count to 3 after 8 frames ends the code with TL TR FI TD1.
        lowered.Run("frames 8", "type RoomCount 3", "click Precalculate SetMaxRooms", "frames 100");
        Assert.EndsWith("TL TR FI TD1", Play.Get<PreCalculate>("Precalculate").Seed);
    }
}
