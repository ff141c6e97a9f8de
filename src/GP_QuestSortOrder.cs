/// <summary>
/// Quest list sort order for Google Play Games.
/// </summary>
public enum GP_QuestSortOrder
{

    /// <summary>
    /// Quests are displayed with the most recently updated on the top 
    /// </summary>
    SORT_ORDER_RECENTLY_UPDATED_FIRST = 0,

    /// <summary>
    /// Quests are displayed with the ones ending soonest on the top 
    /// </summary>
    SORT_ORDER_ENDING_SOON_FIRST = 1

}
