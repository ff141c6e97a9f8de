/// <summary>
/// Product labels with two explicit values: STARPIECE 0 and SPECIAL_PACK 21.
/// </summary>
public enum SakashoProductLabel
{
    STARPIECE = 0,
    SPECIAL_PACK = 21,
}
