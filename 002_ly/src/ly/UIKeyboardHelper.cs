//========================================================================
// 模块名：为UIInput寻找系统IME输入法控制功能
//			 Android上主要实现对系统键盘换行显示功能控制
//========================================================================

using UnityEngine;

namespace ly
{
    public class UIKeyboardHelper
    {

        public static void RenameReturnToSend()
        {
#if UNITY_ANDROID
            AndroidPlatform.RenameReturnToSend();
#endif
        }

        public static void RenameReturnToDone()
        {
#if UNITY_ANDROID
            AndroidPlatform.RenameReturnToDone();
#endif
        }
    }
}
