/*
 * Lazily created singleton that opens the privacy and user agreement pages. Both URLs are built
 * once, when the instance is created, from the URL-encoded, upper-cased app and company names in
 * the static fields. Each click method passes its URL to Application.OpenURL.
 */
using System;
using System.Net.Sockets;
using System.Web;
using UnityEngine;
using UnityEngine.UI;


public class PlatHelper
{

    private static PlatHelper _ins;
    public static PlatHelper ins {
        get {
            if (_ins == null) {
                // Created and initialised on first access of ins; later reads return the same
                // object.
                _ins = new PlatHelper();
                _ins.Init();
            }
            return _ins;
        }
    }

    public static string softname = "疯狂打字王";//软件名称
    public static string companynamefull = "示例工作室";//公司全称，需求说有一天公司名称变更了
    public static string companyname = "示例";//公司简称
    /// <summary>
    /// Not used by any code in this class.
    /// </summary>
    public static int minyear = 4;
    private static System.Text.Encoding utf8 = System.Text.Encoding.UTF8;

    /// <summary>
    /// Upper-casing the encoded text makes escapes such as %e7 become %E7, and it also upper-cases
    /// any plain ASCII letters.
    /// </summary>
    string privacyUrl = string.Format("https://app.example/common/privacy.html?company={0}&app_name={1}", HttpUtility.UrlEncode(companynamefull, utf8).ToUpper(), HttpUtility.UrlEncode(softname, utf8).ToUpper());//隐私协议
    string agreementUrl = string.Format("https://res.example/app/common/agreement.html?app_name={0}", HttpUtility.UrlEncode(softname, utf8).ToUpper());//用户服务协议


    public void Init()
    {

    }
    //打开隐私协议
    public void OnYinSiClick()
    {
        Application.OpenURL(privacyUrl);
    }

    //打开用户协议
    public void OnUserClick()
    {
        Application.OpenURL(agreementUrl);
    }

}
