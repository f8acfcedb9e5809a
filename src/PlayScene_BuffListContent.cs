/*
 * Shows one buff in a list: Init sets a debuff or normal background and the buff's icon, then
 * Update refreshes the slider every frame from the buff's consume values.
 */
using UnityEngine;

public class PlayScene_BuffListContent : MonoBehaviour
{
    Buff m_pBuff;

    public UISlider m_pSlider;

    public void Init(Buff buff)
    {
        m_pBuff = buff;

        if (m_pBuff.m_pBuffData.m_isDebuff == true)
        {
            GetComponent<UISprite>().spriteName = "ingame_item_bg_d";
        }
        else
        {
            GetComponent<UISprite>().spriteName = "ingame_item_bg";
        }

        ValueUpdate();
        SliderUpdate();
    }

    public void SliderUpdate()
    {
        transform.Find("Sprite").GetComponent<UISprite>().spriteName = "ingame_buff_item_" + m_pBuff.m_pBuffData.m_strResName;
    }

    public void ValueUpdate()
    {
        // The float cast keeps this from being integer division, so a current value of 3 against
        // 10 gives 0.3.
        m_pSlider.value = m_pBuff.m_fNowConsumeValue / (float)m_pBuff.m_iConsumeValue;
    }

    private void Update()
    {
        ValueUpdate();
    }
}
