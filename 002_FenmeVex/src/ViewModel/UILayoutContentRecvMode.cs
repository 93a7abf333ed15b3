namespace FenmeVex.ViewModel
{
    /**
    * 标准布局的类型定义
    * @attention 这种折布局中，只能接收同画质的双流
    */
    public enum UILayoutContentRecvMode
    {
        /**
         *未设置：尚未选择接收方式
         */
        ModeUnknow = -1,
        /**
         *方式1：多画面模式，优先接收双流
         */
        MULTI_PIC_CONTENT_HIGH_PRIORITY = 0,
        /**
         *方式2：多画面模式，优先接收最活跃发言人的流
         */
        MULTI_PIC_ACTIVE_HIGH_PRIORITY,
        /**
         *方式3：2画面模式，一个画面接收最活跃发言人的视频，另外一个画面画中画接收双流
         */
        TWO_PIC_PIP,
        /**
        *方式4：仅仅接收双流
        */
        CONTENT_ONLY,
        /**
         *方式5：2画面模式，两个画面对称显示，优先接收双流
         */
        TWO_PIC_SYMMETRIC,
    };

    
}
