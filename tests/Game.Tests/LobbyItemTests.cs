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
        foreach (string c in System.IO.File.ReadAllLines("/tmp/run-items/buy.txt").Concat(System.IO.File.ReadAllLines("/tmp/run-items/equip.txt")))
        {
            string r = Shell.Execute(c);
            if (c.StartsWith("call") || c.StartsWith("tap")) System.Console.Error.WriteLine(c + " -> " + r + " inv=" + string.Join(",", InventoryManager.GetInst().m_lItemInventory.Select(i => i.m_iId + "x" + i.m_iCount + ":" + ItemManager.GetInst().GetItemData(i.m_iId).m_iUseGrade)) + " sel=" + (GameObject.Find("SceneController").GetComponent<LobbyScene_Controller>().m_pSelectCharacter?.m_pData.m_iGrade));
        }
    }
}
