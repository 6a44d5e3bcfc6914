namespace GoogleMobileAds.Api
{
    /// <summary>
    /// 广告位置
    /// </summary>
    public enum AdPosition
    {
        /// <summary>
        /// 顶部
        /// </summary>
        Top,

        /// <summary>
        /// 底部
        /// </summary>
        Bottom,

        /// <summary>
        /// 顶部左侧
        /// </summary>
        TopLeft,

        /// <summary>
        /// 顶部右侧
        /// </summary>
        TopRight,

        /// <summary>
        /// 底部左侧
        /// </summary>
        BottomLeft,

        /// <summary>
        /// 底部右侧
        /// </summary>
        BottomRight,


        /// <summary>
        /// 中央
        /// </summary>
        Center
    }
}
