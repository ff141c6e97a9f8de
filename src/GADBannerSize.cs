/*
 * Lists five banner sizes, each with an explicit value from 1 to 5.
 */
using UnityEngine;

public enum GADBannerSize
{
    BANNER = 1,
    SMART_BANNER = 2,
    FULL_BANNER = 3,
    LEADERBOARD = 4,
    MEDIUM_RECTANGLE = 5,
}
