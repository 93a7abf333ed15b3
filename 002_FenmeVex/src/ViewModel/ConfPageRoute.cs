namespace FenmeVex.ViewModel
{
    /// <summary>
    /// The meetings tab's sub-page that is shown; ConfPasswordPage before any was chosen.
    /// </summary>
    public enum ConfPageRoute
    {
        ConfPasswordPage,
        ConfMeetingPage,
        ConfAddPage,
        ConfLaunchPage,
        ConfHostPage,
        ConfLivePage,
        ConfMySchedulePage,
    }
}
