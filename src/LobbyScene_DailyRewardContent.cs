/*
 * Fills one daily-reward row with the day's title, explanation, day label, reward count and reward
 * icon. The Checker mark is then set one of two ways. If this is the reward just received today,
 * it is animated in from double size and full transparency. Otherwise it is shown or hidden by
 * comparing the player's last claimed day with this row's day.
 */
using UnityEngine;
using DG.Tweening;

public class LobbyScene_DailyRewardContent : MonoBehaviour
{
	public void Init(RewardManager.DailyRewardData data, bool isTodayGet)
    {
        transform.Find("Title").GetComponent<UILabel>().text = "[ " + LanguageManager.GetInst().GetText("DAILY_REWARD_TITLE", data.m_iDay.ToString()) + " ]";
        transform.Find("Label").GetComponent<UILabel>().text = LanguageManager.GetInst().GetText("DAILY_REWARD_EXPLAIN_" + data.m_iDay);
        transform.Find("Day").GetComponent<UILabel>().text = "DAY" + data.m_iDay;
        transform.Find("RewardImg/Count").GetComponent<UILabel>().text = data.m_iRef.ToString();
        // Only these four reward types set an icon. Any other type keeps the sprite the prefab
        // already had.
        switch(data.m_eType)
        {
            case RewardManager.Type.Gold:
                transform.Find("RewardImg/Img").GetComponent<UISprite>().spriteName = "lobby_icon_gold";
                break;

            case RewardManager.Type.Ruby:
                transform.Find("RewardImg/Img").GetComponent<UISprite>().spriteName = "lobby_icon_ruby";
                break;

            case RewardManager.Type.Package:
                transform.Find("RewardImg/Img").GetComponent<UISprite>().spriteName = "lobby_icon_packagebox";
                break;

            case RewardManager.Type.Gacha:
                transform.Find("RewardImg/Img").GetComponent<UISprite>().spriteName = "lobby_icon_randombox";
                break;
        }

        transform.Find("RewardImg").Find("Img").GetComponent<UISprite>().MakePixelPerfect();

        // The checker starts at alpha 0 and scale 2, then shrinks to 1 while fading to alpha 1.
        // Both tweens take 1.5 s and run together.
        if(isTodayGet)
        {
            GameObject checker = transform.Find("Checker").gameObject;
            checker.SetActive(true);
            checker.GetComponent<UISprite>().alpha = 0f;
            checker.transform.localScale = new Vector3(2f, 2f, 1f);

            Sequence seq = DOTween.Sequence();
            float alpha = 0f;
            seq.Append(checker.transform.DOScale(1f, 1.5f));
            // UISprite alpha is tweened through a captured local with DOTween.To, and each step
            // writes it back to the sprite.
            seq.Join(DOTween.To(() => alpha, x =>
            {
                alpha = x;
                checker.GetComponent<UISprite>().alpha = alpha;
            }
            , 1f, 1.5f));
            // Kills the sequence once both tweens have finished.
            seq.AppendCallback(() =>
            {
                seq.Kill();
            });
            seq.Play();
        }
        else
        {
            // With a last claimed day of 3, days 1 to 3 show the check and later days hide it.
            if (PlayerManager.GetInst().m_iLastDailyRewardDay >= data.m_iDay)
            {
                transform.Find("Checker").gameObject.SetActive(true);
            }
            else
            {
                transform.Find("Checker").gameObject.SetActive(false);
            }
        }
    }
}
