using UnityEngine.UI;

/// <summary>
/// 安卓相关功能
/// </summary>
public class AndroidMgr
{
    private static AndroidMgr _ins;

    public static AndroidMgr Ins
    {
        get
        {
            if (_ins == null)
            {
                _ins = new AndroidMgr();
            }

            return _ins;
        }
    }

    /// <summary>
    /// 为输入框打开键盘
    /// </summary>
    public void OpenJianPan(InputField field)
    {
        field.ActivateInputField();
    }
}
