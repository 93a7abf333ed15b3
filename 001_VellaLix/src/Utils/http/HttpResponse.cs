namespace VellaLix.Utils.http
{
    /// <summary>
    /// A finished HTTP exchange: the status code and the reply body.
    /// </summary>
    public class HttpResponse
    {
        public int Code;
        public byte[] Data;
        public string Body;

        public bool isSuccess()
        {
            return Code >= 200 && Code < 300;
        }
    }
}
