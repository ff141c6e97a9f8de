/// <summary>
/// Power-up material statuses implicitly valued 0 to 10: skill and skill-rate alerts, use in deck
/// or helper, plus values and HP/ATK overflow states.
/// </summary>
public enum PowerUpMaterialStatus
{
    ALERT_MAX_SKILL_RATE,
    ALERT_MAX_COMBO_SKILL_RATE,
    ALERT_MAX_SKILL,
    ALERT_MAX_COMBO_SKILL,
    USING_DECK,
    USING_HELPER,
    HAS_PLUS,
    ALREADY_OVERFLOW_HP_PLUS,
    ALREADY_OVERFLOW_ATK_PLUS,  
    OVERFLOW_HP_PLUS,
    OVERFLOW_ATK_PLUS,  
}
