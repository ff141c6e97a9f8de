/// <summary>
/// Table cell contract with a settable Index and a settable LiliaIconEnabled flag.
/// </summary>
public interface ITableCell
{
    int Index { get; set; }
    bool LiliaIconEnabled { get; set; }
}
