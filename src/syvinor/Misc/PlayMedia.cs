namespace syvinor.Misc
{
    /// <summary>
    /// 播放图片的录音
    /// </summary>
    public static class PlayMedia
    {
        public static string previousUri = string.Empty;
        public static bool notIsPlaying = true;
        public static bool isPrevious = false;
    }
}
