using System.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class LobbyItemTests : GameSession
{
    [Fact]
    public void Debug()
    {
        ToLobby();
        foreach (string c in System.IO.File.ReadAllLines("/tmp/run-items/buy.txt"))
        {
            string r = Shell.Execute(c);
            if (c.StartsWith("call")) System.Console.Error.WriteLine(c + " -> " + r + " panels=" + string.Join(",", Player.LiveComponents().OfType<LobbyScene_MarketPanel>().Select(p => p.gameObject.name + ":" + p.gameObject.activeInHierarchy)));
        }
    }
}
