/*
 * Cache failure kinds; NONE is the default value 0.
 */
namespace EvdeMex.App.ReversiD.Cache
{
    public enum CacheErrorType
    {
        NONE,
        NORMAL,
        UNAUTHORIZED_ACCESS,
        FAILED_REFRESH_INDEX,
    }   
}
