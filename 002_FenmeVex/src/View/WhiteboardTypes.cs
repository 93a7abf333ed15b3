using System;
using System.Globalization;
using System.Windows.Media;

namespace FenmeVex.View
{
    /// <summary>
    /// Whiteboard toolbar commands.
    /// </summary>
    public enum CommandType
    {
        Pencil,
        Highlighter,
        Eraser,
        Clear,
    }

    /// <summary>
    /// Pen colours of the whiteboard: White is the eraser, the Light ones the highlighter.
    /// </summary>
    public enum WhiteboardColorType
    {
        White,
        Yellow,
        LightYellow,
        Black,
        LightBlack,
        Blue,
        LightBlue,
        Red,
        LightRed,
    }

    /// <summary>
    /// A whiteboard colour as drawn (Color) and as sent on the wire ("#RRGGBBAA").
    /// </summary>
    public class WhiteboardColorData
    {
        public Color Color { get; private set; }
        public string RgbaStr { get; private set; }

        public WhiteboardColorData(string rgba)
        {
            RgbaStr = rgba;
            Color = Color.FromArgb(hexByte(rgba, 7), hexByte(rgba, 1), hexByte(rgba, 3), hexByte(rgba, 5));
        }

        public WhiteboardColorData(string rgba, Color color)
        {
            RgbaStr = rgba;
            Color = color;
        }

        private static byte hexByte(string rgba, int index)
        {
            return byte.Parse(rgba.Substring(index, 2), NumberStyles.HexNumber);
        }
    }

    public class ColorEventArgs : EventArgs
    {
        public Color Color { get; private set; }

        public ColorEventArgs(Color color)
        {
            Color = color;
        }
    }

    public class ButtonClickEventArgs : EventArgs
    {
        public CommandType CommandType { get; private set; }

        public ButtonClickEventArgs(CommandType commandType)
        {
            CommandType = commandType;
        }
    }
}
