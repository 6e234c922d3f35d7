// Social-wheel results 0..6 are the factions, 7 is the social slot (wheelSpin[7], m_socialReelSprite[1]).
public enum SocialType
{
    DONATIONS = 7,
    PROTEST = DONATIONS
}
