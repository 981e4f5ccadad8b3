/// <summary>
/// Three authentication options; Auth is member 0 and the default.
/// </summary>
public enum AuthModeOption
{
    Auth,
    AuthOnce,
    AuthOnceWss,
}
