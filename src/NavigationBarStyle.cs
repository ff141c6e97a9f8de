/// <summary>
/// Colour styles for the navigation bar, each given an explicit value from 1 to 10, while UNKNOWN
/// takes 0.
/// </summary>
public enum NavigationBarStyle
{
    UNKNOWN            = 0,

    BROWN              = 1,
    GREEN              = 2,
    PURPLE             = 3,
    BLUE               = 4,
    PINK               = 5,
    TEAL               = 6,
    RED                = 7,
    LIGHT_BLUE         = 8,
    OCHER              = 9,
    THICK_ORANGE       = 10,
}
