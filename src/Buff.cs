/// <summary>
/// A buff held by a unit: its table data and its state while it lasts.
/// </summary>
public class Buff
{
    /// <summary>
    /// How a buff is used up (buffData.m_iConsumeType): it lasts the whole run, m_iConsumeValue
    /// seconds, or m_iConsumeValue uses.
    /// </summary>
    public const int                                            CONSUME_NONE    = 0;
    public const int                                            CONSUME_TIME    = 1;
    public const int                                            CONSUME_COUNT   = 2;

    public BuffManager.buffData                                 m_pBuffData;

    /// <summary>
    /// Strength of the buff; for percent buffs (PollutionStimulant, HpRevival, ...) the percent.
    /// </summary>
    public float                                                m_fValue;

    /// <summary>
    /// How much the buff lasts and how much of it is left; the buff list slider shows
    /// m_fNowConsumeValue / m_iConsumeValue.
    /// </summary>
    public int                                                  m_iConsumeValue;
    public float                                                m_fNowConsumeValue;

    /// <summary>
    /// Counts one use of the buff (a revival buff is counted when it revives the player); a buff
    /// used up is removed by the unit's next UpdateBuff.
    /// </summary>
    public void CountBuff()
    {
        if (m_pBuffData.m_iConsumeType == CONSUME_COUNT)
        {
            m_fNowConsumeValue -= 1;
        }
    }
}
