/*
 * Drives the client's seed sharing against a local SeedServer and checks what reaches the UI. Each
 * server test starts a SeedServer and hands its Port to a Play host through --server-port, with
 * --random 1 so track generation repeats. The client is then stepped with wait, click, type and
 * frames lines, and the scene is read back by object name. The last test needs no host: it only
 * passes a MyNetworkMessage through NetworkWriter and NetworkReader.
 */
using System.Linq;
using UnityEngine.Networking;
using UnityEngine.UI;
using Xunit;

public class SharingTests
{
    /// <summary>
    /// Ten codes for the server to hand out, one per SeedButton: button i is expected to show
    /// Codes[i - 1].
    /// </summary>
    static readonly string[] Codes =
    {
        "ST S1 FI TD1", "ST S2 FI TD1", "ST TL S1 FI TD2", "ST TR S2 FI TD1", "ST S3 FI RT0 TD1",
        "ST CR FI TD1", "ST DR S1 FI TD1", "ST S4 TL FI TD2", "ST S5 TR FI TD1", "ST HT HS FI TD1",
    };

    /// <summary>
    /// Falls back to the InputField's text when GetComponent&lt;Text&gt; gives null, so buttons and
    /// input fields are read the same way.
    /// </summary>
    static string Text(string name) => Play.Obj(name).GetComponent<Text>()?.text ?? Play.Get<InputField>(name).text;

    [Fact]
    public void ButtonsLoadTheServersCodesAndASentCodeComesBack()
    {
        using var server = new SeedServer(0, Codes);
        var play = new Play("--random", "1", "--server-port", server.Port.ToString());
        play.Run("wait 2");
        Assert.Equal(Codes, Enumerable.Range(1, 10).Select(i => Text("SeedButton" + i)));
        Assert.Matches(@"^Refreshing seed list in:\d+$", Text("RefreshTimer"));
        // Button3 is expected to load the third code, Codes[2], into PreCalculate.
        play.Run("click Client Button3", "frames 100");
        Assert.Equal(Codes[2], Play.Get<PreCalculate>("Precalculate").Seed);
        // The typed code is applied with ManualSeed, sent with SendSeed, and the list refreshed;
        // the list then drops Codes[0] and the new code fills the tenth button.
        play.Run("type SeedInput ST S5 S5 FI TD2", "click Precalculate ManualSeed", "frames 50", "click Client SendSeed", "click Client RefreshSeedList", "wait 1");
        Assert.Equal(Codes.Skip(1).Append("ST S5 S5 FI TD2"), Enumerable.Range(1, 10).Select(i => Text("SeedButton" + i)));
        // Polls at most 60 times in 0.2 s steps, 12 s in all, until PublicTimer reaches zero.
        for (int i = 0; i < 60 && Play.Get<Client>("Client").PublicTimer != 0; i++) play.Run("wait 0.2");
        Assert.Equal("RETRIEVING SEED LIST", Text("RefreshTimer"));
        Assert.Empty(play.Errors);
    }

    [Fact]
    public void WithoutAServerTheClientSaysOffline()
    {
        int port;
        // Disposing the server at once leaves its port with no listener, so the client cannot
        // connect.
        using (var closed = new SeedServer(0, Codes)) port = closed.Port;
        var play = new Play("--random", "1", "--server-port", port.ToString());
        play.Run("wait 1");
        Assert.Equal("Server is offline", Text("RefreshTimer"));
    }

    [Fact]
    public void APartialListNeverFillsTheButtonsAndOnlyTheCodeAfterTheColonIsKept()
    {
        using var server = new SeedServer(0, new[] { "ST S1 FI TD1", "ST S2:x FI TD1" });
        var play = new Play("--random", "1", "--server-port", server.Port.ToString());
        play.Run("wait 1", "click Client RefreshSeedList", "wait 1");
        // "/R" starts the list again, so the refresh does not add to it.
        Assert.Equal(new[] { "ST S1 FI TD1", "ST S2" }, Play.Get<Client>("Client").RecievedSeeds);
        // Two codes are fewer than the ten buttons, so every button stays empty.
        Assert.All(Enumerable.Range(1, 10), i => Assert.Equal("", Text("SeedButton" + i)));
    }

    [Fact]
    public void MessageRoundTripKeepsANegativeTimerAndReadsNullAsEmpty()
    {
        var writer = new NetworkWriter();
        // SCSeed goes in as null and the timer as negative, so both cases cross serialization.
        new MyNetworkMessage { message = "Seed:ST FI", SCSeed = null, TimerValue = -3, RecentSeeds = "r" }.Serialize(writer);
        var back = new MyNetworkMessage();
        back.Deserialize(new NetworkReader(writer.ToArray()));
        Assert.Equal(("Seed:ST FI", "", -3, "r"), (back.message, back.SCSeed, back.TimerValue, back.RecentSeeds));
    }
}
