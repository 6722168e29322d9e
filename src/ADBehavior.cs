/// <summary>
/// 广告回调的行为
/// </summary>
public class ADBehavior
{
    public ADBehavior()
    {
    }

    /// <summary>
    /// Shared instance that the ad wrappers in this namespace call ADDidClick on.
    /// </summary>
    public static ADBehavior instance = new ADBehavior();

    /// <summary>
    /// Only one listener is kept, and each SetADClickCallback call replaces the previous one.
    /// </summary>
    private ADBehaviorADDidClick clickCallback;

    /// <summary>
    /// 广告被用户点击，游戏需要监听此事件处理声音或者暂停情况
    /// </summary>
    /// <param name="didClickCallback"></param>
    public void SetADClickCallback(ADBehaviorADDidClick didClickCallback)
    {
        clickCallback = didClickCallback;
    }

    /// <summary>
    /// 广告被点击事件，由SDK回调
    /// </summary>
    public void ADDidClick()
    {
        // With no callback registered, clicks are ignored.
        if (clickCallback != null)
        {
            clickCallback.Invoke();
        }
    }
}
