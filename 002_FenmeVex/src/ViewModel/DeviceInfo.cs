/*
 * Holds one call target. Each property is set only by the constructor, and Clone copies all seven
 * values into a new instance so a caller can keep its own copy of the selected callee.
 */
namespace FenmeVex.ViewModel
{
    /// <summary>
    /// The device or meeting room a call goes to (call history entries, contacts, the selected
    /// callee).
    /// </summary>
    public class DeviceInfo
    {
        public string Id { get; private set; }
        public string DisplayName { get; private set; }
        public string Number { get; private set; }
        public string PortrailUrl { get; private set; }
        public EDeviceType Type { get; private set; }
        public string Password { get; private set; }
        public bool NeedPassword { get; private set; }

        public DeviceInfo(string id, string displayName, string number, string portrailUrl, EDeviceType type, string password, bool needPassword)
        {
            Id = id;
            DisplayName = displayName;
            Number = number;
            PortrailUrl = portrailUrl;
            Type = type;
            Password = password;
            NeedPassword = needPassword;
        }

        /// <summary>
        /// The copy shares no changeable state with the source, because its members are strings, an
        /// enum and a bool.
        /// </summary>
        public DeviceInfo Clone()
        {
            return new DeviceInfo(Id, DisplayName, Number, PortrailUrl, Type, Password, NeedPassword);
        }
    }
}
