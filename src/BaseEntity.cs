/*
 * Entities a reward can grant (RewardManager.Type.Entity); the reward's m_iRefId holds the value.
 */
public class BaseEntity
{
    public enum Type
    {
        NORMAL_AD_BLOCK = 1,    // removes the front (interstitial) ads
        VIDEO_AD_BLOCK = 2,     // removes the video ads
    }
}
