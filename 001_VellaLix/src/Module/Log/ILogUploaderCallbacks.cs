/*
 * Reports the outcome of a log upload: a success flag and an error code.
 */
namespace VellaLix.Module.Log
{
    public interface ILogUploaderCallbacks
    {
        void onLogUploadResult(bool result, int errorCode);
    }
}
