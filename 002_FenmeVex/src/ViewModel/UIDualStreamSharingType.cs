namespace FenmeVex.ViewModel
{
    /**
     *双流共享类型标识
     */
    public enum UIDualStreamSharingType
    {
        /**
         *方式1：共享屏幕
         */
        Screen = 0x00,
        /**
         *方式2：共享摄像头
         */
        Camera,
        /**
         *方式3：共享本地内容
         *@note 不包含摄像头和屏幕
         */
        MediaLocal,
        /**
         *方式4：共享任意的url内容
         *@note 不包含本地的任何内容
         */
        MediaUrl,
    };
    
}
