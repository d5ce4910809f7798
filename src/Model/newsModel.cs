namespace WinDou.Model
{
    /// <summary>
    /// Record for one news item on the user's page; myDouban keeps a collection of them.
    /// </summary>
    public class newsModel
    {
    }
}
