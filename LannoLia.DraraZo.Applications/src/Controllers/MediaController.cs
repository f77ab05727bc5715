namespace LannoLia.DraraZo.Applications.Controllers
{
    /// <summary>
    /// Tells the media lists to reset their scroll position when the media shown change.
    /// </summary>
    public class MediaController
    {
        public delegate void NeedToResetScrollViewDelegate();

        public static event NeedToResetScrollViewDelegate NeedToRefreshScrollView;

        public static void RefreshScrollView()
        {
            NeedToResetScrollViewDelegate handler = NeedToRefreshScrollView;
            if (handler != null)
            {
                handler();
            }
        }
    }
}
