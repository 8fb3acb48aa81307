/*
 * Activates the given InputField through one shared instance, which on phones brings up the
 * on-screen keyboard.
 */
using UnityEngine.UI;

/// <summary>
/// 安卓相关功能
/// </summary>
public class AndroidMgr : Singleton<AndroidMgr>
{
    public static AndroidMgr Ins
    {
        get { return Instance; }
    }

    /// <summary>
    /// 为输入框打开键盘
    /// </summary>
    public void OpenJianPan(InputField field)
    {
        field.ActivateInputField();
    }
}
