/// <summary>
/// Button sets a message box can show, numbered from zero.
/// </summary>
public enum MessageBoxButtons
{
    AbortRetryIgnore = 0,
    OK = 1,
    OKCancel = 2,
    RetryCancel = 3,
    YesNo = 4,
    YesNoCanel = 5,
}
