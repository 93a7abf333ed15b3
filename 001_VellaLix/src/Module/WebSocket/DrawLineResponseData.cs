namespace VellaLix.Module.WebSocket
{
    /// <summary>
    /// One piece of a whiteboard line: id names who draws, seq which of its lines. The first piece
    /// of a line also carries its color (c) and width (w).
    /// </summary>
    public class DrawLineResponseData
    {
        public string id;
        public int seq;
        public string c;
        public int w;
        public WhiteboardPoint[] p;

        public bool IsColorAndWidthDefined(out string color, out int width)
        {
            color = c;
            width = w;
            return !string.IsNullOrEmpty(c) && w > 0;
        }
    }

    public class WhiteboardPoint
    {
        public double x;
        public double y;
    }
}
