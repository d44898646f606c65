using System.Windows.Controls;

namespace syvinor.Controls
{
    /// <summary>
    /// 登录页选择网络的大按钮，Tag为网络的名称
    /// </summary>
    public class ThirdBtnBig : Button
    {
    }

    /// <summary>
    /// 第三方网络的小按钮，Tag为网络的名称
    /// </summary>
    public class ThirdSnsBtn : Button
    {
    }
}
