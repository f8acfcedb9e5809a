/*
 * Keeps one persistent component that schedules local notifications through the Android and iOS
 * LiveOps plugins. When the app pauses it ends the analytics session and schedules a gold-ready
 * reminder plus one, three and seven day reminders. When the app resumes it restarts the session
 * and cancels all of them.
 */
using UnityEngine;
using System;

using IgaworksUnityAOS;

public class LocalPushManager : MonoBehaviour {//싱글톤
    
	/// <summary>
	/// AddComponent runs Awake at once, which marks the new object to survive scene loads.
	/// </summary>
	public static LocalPushManager Instance {
		get { 
			if(m_Instance == null)
				m_Instance =  new GameObject ("LocalPushManager").AddComponent<LocalPushManager>();

			return m_Instance; 
		}
	}

    private static LocalPushManager m_Instance = null;

    public enum NotificationType{
        CreateGold = 1,//골드가 다 찾을때
        OneDay,
        ThreeDay,
        Week,
    }

    void Awake ()
    {
        DontDestroyOnLoad(this);
        
        m_Instance = this;
    }

    //로컬 푸시 설정 ALOPS
    public void InitLocalPush()
    {
    }

    //로컬 푸시 등록
    public void SetNotification (NotificationType type, string title, string text, long time)
    {
        // The "push" preference defaults to 1, so notifications are sent unless it was set to
        // another value; time is seconds from now, and iOS gets it as a local yyyyMMddHHmmss
        // stamp.
        if(PlayerPrefs.GetInt("push", 1) == 1)
        {
            IgaworksUnityPluginAOS.LiveOps.setNormalClientPushEvent(time, text, (int)type, false);
            LiveOpsPluginIOS.LiveOpsRegisterLocalPushNotification((int)type, DateTime.Now.AddSeconds(time).ToString("yyyyMMddHHmmss"), text, "OK", "nil", 0, "nil");
        }
    }

    //로컬 푸시 지우기
    public void DeleteNotification(NotificationType type)
    {
        // Cancels on both plugins whatever the push preference is, using the type value as the id.
        IgaworksUnityPluginAOS.LiveOps.cancelClientPushEvent((int)type);
        LiveOpsPluginIOS.LiveOpsCancelLocalPush((int)type);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // Application.pause가 true일 때 게임화면(Home)으로 나감
        if(pauseStatus == true)
        {   
            //iGaworks : 로그분석 (Cross Promotion)
            IgaworksUnityPluginAOS.Common.endSession();
            SetPauseNotifications();
        }
        else if(pauseStatus == false)
        {
            //iGaworks : 로그분석 (Cross Promotion)
            IgaworksUnityPluginAOS.Common.startSession();

            IgaworksUnityPluginAOS.LiveOps.resume();
            DeletePauseNotifications();
        }
    }

    // 게임을 떠날 때: 골드 생산이 끝나는 때와 하루, 사흘, 일주일 뒤의 알림 (로그인 전에는 없음)
    void SetPauseNotifications()
    {
        // No notifications are set before a session id exists.
        if (PlayerManager.GetInst().m_strSessionId == null)
        {
            return;
        }
        string strTitle = LanguageManager.GetInst().GetText("LOCAL_PUSH_TITLE");
        // Remaining seconds are the production time for the current count minus the time since the
        // last production: 3600 minus (1000 minus 400) gives 3000.
        int iCreateGoldRemain = RoomManager.GetInst().GetCreateGoldTime(PlayerManager.GetInst().m_iCreateGoldCount) - (SubUtill.GetServerTime() - PlayerManager.GetInst().m_iLastCreateTime);
        if (RoomManager.GetInst().isCreateRoomCheck() && iCreateGoldRemain > 0)
        {
            SetNotification(NotificationType.CreateGold, strTitle, LanguageManager.GetInst().GetText("LOCAL_PUSH_" + (int)NotificationType.CreateGold), iCreateGoldRemain);
        }
        SetNotification(NotificationType.OneDay, strTitle, LanguageManager.GetInst().GetText("LOCAL_PUSH_" + (int)NotificationType.OneDay), 24 * 60 * 60);
        SetNotification(NotificationType.ThreeDay, strTitle, LanguageManager.GetInst().GetText("LOCAL_PUSH_" + (int)NotificationType.ThreeDay), 3 * 24 * 60 * 60);
        SetNotification(NotificationType.Week, strTitle, LanguageManager.GetInst().GetText("LOCAL_PUSH_" + (int)NotificationType.Week), 7 * 24 * 60 * 60);
    }

    // 게임으로 돌아왔을 때: 걸어 둔 알림을 모두 지움
    void DeletePauseNotifications()
    {
        // Includes CreateGold, so the gold reminder is cancelled even when none was set.
        foreach (NotificationType type in System.Enum.GetValues(typeof(NotificationType)))
        {
            DeleteNotification(type);
        }
    }
}
