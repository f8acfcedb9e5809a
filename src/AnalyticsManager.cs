/*
 * Forwards game milestones to the Adbrix analytics plugins, making both the Android and the iOS
 * call every time. The First methods report a one-time experience under a fixed name. The other
 * methods report a retention event, where the Android call also carries the argument converted to
 * a string and the iOS call receives only the event name. The class keeps no state beyond its
 * singleton.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsManager{
	private static AnalyticsManager m_pInst;
	public AnalyticsManager()
	{
	}
	/// <summary>
	/// Lazily creates the shared instance. After Destroy, the next call builds a fresh one.
	/// </summary>
	public static AnalyticsManager GetInst() {
		if (m_pInst == null) {
			m_pInst = new AnalyticsManager();
		}
		return m_pInst;
	}


	/// <summary>
	/// Drops only the static reference; the plugins are not touched.
	/// </summary>
	public void Destroy()
	{
		m_pInst = null;
	}

	public void CustomEvent(string name, Dictionary<string, object> data)
	{
	}

	/// <summary>
	/// Each First method passes one constant name. Nothing here records that it was sent, so every
	/// call is forwarded.
	/// </summary>
	public void FirstAppRunSuccess()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("AppRunSuccess");
		AdBrixPluginIOS.FirstTimeExperience("AppRunSuccess");
	}

	public void FirstLoginSuccess()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("LoginSuccess");
		AdBrixPluginIOS.FirstTimeExperience("LoginSuccess");
	}

	public void FirstExploreStart()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreStart");
		AdBrixPluginIOS.FirstTimeExperience("ExploreStart");
	}

	public void FirstExploreArriveEnd()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreArriveEnd");
		AdBrixPluginIOS.FirstTimeExperience("ExploreArriveEnd");
	}

	public void FirstExploreDeadEnd()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("ExploreDeadEnd");
		AdBrixPluginIOS.FirstTimeExperience("ExploreDeadEnd");
	}

	public void FirstTutorialComplete()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("TutorialComplete");
		AdBrixPluginIOS.FirstTimeExperience("TutorialComplete");
	}

	public void FirstCitizenGet()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("CitizenGet");
		AdBrixPluginIOS.FirstTimeExperience("CitizenGet");
	}

	public void FirstCitizenEntry()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("CitizenEntry");
		AdBrixPluginIOS.FirstTimeExperience("CitizenEntry");
	}

	public void FirstCreateGold()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("CreateGold");
		AdBrixPluginIOS.FirstTimeExperience("CreateGold");
	}

	public void FirstUnlockFloor()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("UnlcokFloor");
		AdBrixPluginIOS.FirstTimeExperience("UnlcokFloor");
	}

	public void FirstBossKill()
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.firstTimeExperience("BossKill");
		AdBrixPluginIOS.FirstTimeExperience("BossKill");
	}

	/// <summary>
	/// On Android the bool becomes "True" or "False", so a skipped tutorial sends
	/// retention("TutorialComplete", "True").
	/// </summary>
	public void TutorialComplete(bool skip)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("TutorialComplete", skip.ToString());
		AdBrixPluginIOS.Retention("TutorialComplete");
	}
	/// <summary>
	/// Gold is sent as decimal text, so 1500 becomes "1500". The int-taking methods below use the
	/// same conversion.
	/// </summary>
	public void CreateGold(int gold)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("CreateGold", gold.ToString());
		AdBrixPluginIOS.Retention("CreateGold");
	}

	public void MissionComplete(int missionId)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("MissionComplete", missionId.ToString());
		AdBrixPluginIOS.Retention("MissionComplete");
	}

	public void ExploreEndGetGold(int gold)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("ExploreEndGetGold", gold.ToString());
		AdBrixPluginIOS.Retention("ExploreEndGetGold");
	}

	/// <summary>
	/// The id is sent as its decimal text, with no check that it names a real map.
	/// </summary>
	public void ExploreMapUnlock(int id)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("ExploreMapUnlock", id.ToString());
		AdBrixPluginIOS.Retention("ExploreMapUnlock");
	}

	public void RandomEventReward(int gold)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("RandomEventReward", gold.ToString());
		AdBrixPluginIOS.Retention("RandomEventReward");
	}

	public void BossKill(int id)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("BossKill", id.ToString());
		AdBrixPluginIOS.Retention("BossKill");
	}

	/// <summary>
	/// The win or loss travels only in the Android value, as "True" or "False".
	/// </summary>
	public void PvPAttack(bool isWin)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("PvPAttack", isWin.ToString());
		AdBrixPluginIOS.Retention("PvPAttack");
	}

	public void MarketBuy(int id)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("MarketBuy", id.ToString());
		AdBrixPluginIOS.Retention("MarketBuy");
	}

	public void GateRepair(int gold)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("GateRepair", gold.ToString());
		AdBrixPluginIOS.Retention("GateRepair");
	}

	public void LobbyAdReward(int gold)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("LobbyAdReward", gold.ToString());
		AdBrixPluginIOS.Retention("LobbyAdReward");
	}

	public void ExploreRetrunAdReward(int gold)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("ExploreReturnAdReward", gold.ToString());
		AdBrixPluginIOS.Retention("ExploreReturnAdReward");
	}

	public void UnlockFloor(int id)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("UnlockFloor", id.ToString());
		AdBrixPluginIOS.Retention("UnlockFloor");
	}

	/// <summary>
	/// Both ids are joined into one value; for example, mapId 3 and stageId 7 give
	/// "MapId:3,StageId:7".
	/// </summary>
	public void CharacterDead(int mapId, int stageId)
	{
		string str = "MapId:" + mapId + ",StageId:" + stageId;
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("CharacterDead", str);
		AdBrixPluginIOS.Retention("CharacterDead");
	}

	/// <summary>
	/// Uses the same "MapId:…,StageId:…" format as CharacterDead, so death and revival values can
	/// be matched.
	/// </summary>
	public void CharacterRevival(int mapId, int stageId)
	{
		string str = "MapId:" + mapId + ",StageId:" + stageId;
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("CharacterRevival", str);
		AdBrixPluginIOS.Retention("CharacterRevival");
	}

	public void ItemProductComplete(int id)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("ItemProductComplete", id.ToString());
		AdBrixPluginIOS.Retention("ItemProductComplete");
	}

	/// <summary>
	/// Reports the level reached, so level 12 is sent as "12"; the iOS event carries no level.
	/// </summary>
	public void CharacterLevelUp(int level)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("CharacterLevelUp", level.ToString());
		AdBrixPluginIOS.Retention("CharacterLevelUp");
	}

	/// <summary>
	/// The argument is a count of seconds, so 90 is sent as "90".
	/// </summary>
	public void ExploreTimeCheck(int second)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("ExploreTimeCheck", second.ToString());
		AdBrixPluginIOS.Retention("ExploreTimeCheck");
	}

	/// <summary>
	/// Unlike FirstExploreStart, this reports every start along with the map id, for example "4".
	/// </summary>
	public void ExploreStart(int mapId)
	{
		IgaworksUnityAOS.IgaworksUnityPluginAOS.Adbrix.retention("ExploreStart", mapId.ToString());
		AdBrixPluginIOS.Retention("ExploreStart");
	}
}
