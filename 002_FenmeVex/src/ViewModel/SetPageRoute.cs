/*
 * Six settings page routes, implicitly numbered 0 to 5 in declaration order.
 */
namespace FenmeVex.ViewModel
{
    public enum SetPageRoute
    {
        SetGereralPage,
        SetCloudPage,
        SetAudioPage,
        SetVideoPage,
        SetFeedbackPage,
        SetAboutPage,
    }
    
}
