/// <summary>
/// A buff held by a unit: its table data and its state while it lasts.
/// </summary>
public class Buff
{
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
    /// Counts one use of the buff (a revival buff is counted when it revives the player).
    /// </summary>
    public void CountBuff()
    {
        throw new System.NotImplementedException();
    }
}
