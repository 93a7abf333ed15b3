namespace VellaLix.Service.Types
{
    /// <summary>
    /// What reportVersionInfo registers with the push server. No caller fills a field yet.
    /// </summary>
    public class RegisterVersionInfo
    {
    }
}
