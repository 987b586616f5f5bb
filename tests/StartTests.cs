/*
 * Plays a two-player session from hosting through the first draw and checks the lobby, the table,
 * a drink announcement and the event log entry.
 */
using Xunit;

public class StartTests : Session
{
    [Fact]
    public void ReadmeSessionShowsLobbyTableAndFirstDraw()
    {
        string lobby = Run("type NameInput Alice", "click Host", "join Bob", "click Ready", "as Bob SetReady", "show");
        Assert.Contains("Alice (green)\nBob (green)\nWaiting.. (gray)", lobby);
        string table = Run("click Start", "wait 3", "show");
        Assert.Contains("Deal\nAlice\nBob\n", table);
        string drawn = Run("click Deal", "wait 1", "click S2", "wait 1", "show");
        // Either player may be in turn at the first draw, so both names are accepted.
        Assert.Matches("(Alice|Bob), Drink 3", drawn);
        string ended = Run("wait 4", "click Event log", "show");
        Assert.Contains("Drink 3", ended);
        Assert.Matches("(Alice|Bob) had to drink 3", ended);
    }
}
