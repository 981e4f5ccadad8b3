/// <summary>
/// Three logging levels: ErrorsOnly is 0 and the default, and Full is the most detailed.
/// </summary>
public enum PhotonLogLevel
{
    ErrorsOnly,
    Informational,
    Full
}
