namespace FenmeVex.ViewModel
{
    /// <summary>
    /// Kind of the far end of a call, taken from the call-URL lookup's numberType.
    /// </summary>
    public enum EDeviceType
    {
        EDTUnknown,
        EDTNemo,
        EDTCloudMeetingRoom,
        EDTH323,
        EDTAPP,
    }
}
