/// <summary>
/// Possible results of a dialog, with WaitClick as zero and so the default value.
/// </summary>
public enum DialogResult
{
    WaitClick = 0,
    Ignore = 1,
    Cencel = 2,
    OK = 3,
}
