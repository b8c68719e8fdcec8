namespace FacebookIntegration
{
    /// <summary>
    /// Kind of Tapjoy view that opened or closed, passed with TapjoyPlugin's viewOpened and
    /// viewClosed events. The handlers only take it, so no kind is named here.
    /// </summary>
    public enum IY
    {
    }
}
