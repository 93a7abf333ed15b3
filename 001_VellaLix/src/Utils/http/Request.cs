/*
 * Internal interface exposing a byte-array payload and whether one exists.
 */
namespace VellaLix.Utils.http
{
    interface Request
    {
        byte[] getData();
        bool hasData();
    }
}
