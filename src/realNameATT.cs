/*
 * Gates the game behind a privacy consent panel and a real-name ID form, and skips both when the
 * constant realName is 0. Awake picks the panel from two PlayerPrefs flags: without consent it
 * shows the consent panel, with consent but no stored verification it shows the ID form, and with
 * both it closes the gate. onBtnCommit checks the entered name and 18-character ID and rejects
 * users under PlatHelper.minyear. On success it stores the flag and calls m_commitSuccess.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.UI;


public class realNameATT : MonoBehaviour {
    public GameObject yinsi;
    public  Text companynametext;

    public GameObject realname;

    public  InputField editName;    // 身份证姓名输入框
    public  InputField editCode;    // 身份证号码输入框

    private string yinsiurl ="";

    private string userurl="";

    public Text tiptext;

    /// <summary>
    /// Static hook run after a successful verification; it is empty by default so other code can
    /// assign it.
    /// </summary>
    public static Action m_commitSuccess =() => {};


    public void Awake()
    {

        if(DataSingleton<ConstantDataMgr, ConstantData, string>.Instance.realName==0){
            gameObject.SetActive(false) ;  
            return;
        }       

        companynametext.text = PlatHelper.companyname;

        if(!isyinsi()){
            yinsi.SetActive(true);
            realname.SetActive(false);
            return;
        }   

        // Consent was given in an earlier session, so the SDK starts at once; the gate closes once
        // the real name is verified, else it shows the ID form.
        ysdkscript.ins.initysdk();
        if(!isRealNameEd()){
            yinsi.SetActive(false);
            realname.SetActive(true);
            return;
        }
        gameObject.SetActive(false) ;        

    }


    public void onyinsiclick(){

        PlatHelper.ins.OnYinSiClick();

    }

    public void onuserclick(){

        PlatHelper.ins.OnUserClick();

    }

   


    /// <summary>
    /// Consent starts the SDK and closes the gate without showing the ID form; the form appears on
    /// a later Awake that finds no stored verification.
    /// </summary>
    public void accessclick(){
        ysdkscript.ins.initysdk();
        gameObject.SetActive(false) ;    
        PlayerPrefs.SetString("yinsi","true");    
    }

	public void exit(){
		ysdkscript.ins.exitapp();
	}





    private readonly string JSON_KEY = "real-name-code";

    bool isyinsi(){        
        string yinsi = PlayerPrefs.GetString("yinsi","");
        
        Debug.Log("isyinsi"+yinsi);
        if (yinsi =="true")
        {
            return true;
        }
        return false;
    }
    


    /// <summary>
    /// 是否已经实名了
    /// </summary>
    /// <returns></returns>
    bool isRealNameEd()
    {
      
        string isOk = PlayerPrefs.GetString(JSON_KEY,"");
        
        Debug.Log("是否实名"+isOk);
        if (isOk =="true")
        {
            return true;
        }
        return false;
    }



    public void onBtnCommit()
    {
        string nameStr = editName.text;
        string idCardStr = editCode.text;

		// Every character of the name must be in this range.
		string ishanzhanghao=@"^[\u4e00-\u9fbb]+$";

        // The name must be 2 to 5 characters, each inside the regex's character range.
        if (editName.text.Length<2||editName.text.Length>5||!System.Text.RegularExpressions.Regex.IsMatch(nameStr,ishanzhanghao))
        {
            ysdkscript.ins.showMessage("请输入正确的姓名");            
            tiptext.text = "请输入正确的姓名";
            return;
        }

        // Only shorter input is stopped here; longer input fails the full format check below.
        if (idCardStr.Length<18)
        {
            ysdkscript.ins.showMessage("请输入正确的身份证号码");           
             tiptext.text = "请输入正确的身份证号码";
            return;
        }



        // One outcome action is chosen below and run once at the end.
        Action func =()=>{};
        if (!CheckChinaIDCardNumberFormat(idCardStr))
        {            
             func =()=>{ 
                 ysdkscript.ins.showMessage("实名认证失败，请检查你的输入");
                 tiptext.text = "实名认证失败，请检查你的输入";
                 };
        }
        else
        {
            // Characters 6–13 are the birth date; the age counts whole years up to today.
            string nianStr = idCardStr.Substring(6, 8);
            // Under age when the birth date is later than today minus minyear years. With minyear
            // 18, someone born exactly 18 years before today passes.
            if (DateTime.ParseExact(nianStr, "yyyyMMdd", null) > DateTime.Today.AddYears(-PlatHelper.minyear))
            {
                  func =()=>{ 
                      ysdkscript.ins.showMessage("您未满"+PlatHelper.minyear+"岁标准，请核实身份信息");  
                      tiptext.text = "您未满"+PlatHelper.minyear+"岁标准，请核实身份信息";
                      };
            }
            else
            {
                 func =()=>{                      
                      gameObject.SetActive(false) ;             
                     
                      PlayerPrefs.SetString(JSON_KEY, "true");
                      ysdkscript.ins.showMessage("实名认证成功.");
                      tiptext.text = "实名认证成功";

                      m_commitSuccess();

                      };
            }
        }

        func();

    }

    // 验证是否是有效的中国大陆的身份证
    public static bool CheckChinaIDCardNumberFormat(string idCardNumber)
    {
        string strpid = idCardNumber;   //18位
        bool ret = true;
        try
        {
            if (strpid.Length != 18)
            {
                Debug.Log("长度不对");
                return false;
            }
      
            //数字验证
            System.Int64 result;
            // The first 17 characters must parse as a number of at least 10^16, so the first digit
            // cannot be 0. The full string must also parse once x or X is read as 0.
            if (Int64.TryParse(strpid.Remove(17), out result) == false || result < Math.Pow(10, 16) || Int64.TryParse(strpid.Replace('x', '0').Replace('X', '0'), out result) == false)
            {
                Debug.Log("数字验证不对");
                return false;
            }

            //省份验证
            if ("11x22x35x44x53x12x23x36x45x54x13x31x37x46x61x14x32x41x50x62x15x33x42x51x63x21x34x43x52x64x65x71x81x82x91".IndexOf(strpid.Remove(2)) == -1)
            {
                Debug.Log("省份验证不对");
                return false;
            }

            //生日验证
            string birth = strpid.Substring(6, 8).Insert(6, "-").Insert(4, "-");
            DateTime time = new DateTime();
            // Inserting at 6 before 4 keeps both positions valid, turning yyyyMMdd into
            // yyyy-MM-dd; an impossible month or day fails the parse.
            if (DateTime.TryParse(birth, out time) == false)
            {
                Debug.Log("生日不对");
                return false;
            }

            //最后一位（寻求校验）验证
            string[] arrVerifyCode = "1,0,x,9,8,7,6,5,4,3,2".Split(',');
            string[] Wi = "7,9,10,5,8,4,2,1,6,3,7,9,10,5,8,4,2".Split(',');
            char[] Ai = strpid.Remove(17).ToCharArray();
            int sum = 0;
            // Weighted sum of the first 17 digits mod 11 picks the expected check character from
            // arrVerifyCode.
            for (int i = 0; i < 17; i++)
            {
                // Each of the first 17 digits is multiplied by the weight at the same position.
                sum += int.Parse(Wi[i]) * int.Parse(Ai[i].ToString());
            }
            int y = -1;
            Math.DivRem(sum, 11, out y);
            // The remainder indexes the check table, and the last character is compared in lower
            // case. A sum of 123 leaves 2, so the last character must be x or X.
            if (arrVerifyCode[y] != strpid.Substring(17, 1).ToLower())
            {
                Debug.Log("校验码不对");
                return false;
            }

            return true;
          } catch (System.Exception) 
          { 
                      // Any exception while checking counts as an invalid number.
                      ret = false;
          }
        return ret;
    }


}
