/*
 * Exposes parameterless methods that each forward one ad request to an ADManager. The component
 * builds that ADManager lazily, separate from ADManager.ins, so building it starts another round
 * of ad preloads.
 */
using UnityEngine;

public class Gamecontrol : MonoBehaviour
{
    private ADManager _m_adManager;

    public ADManager m_adManager
    {
        get
        {
            if (_m_adManager == null)
            {
                _m_adManager = new ADManager();
            }

            return _m_adManager;
        }
    }

    // Start is called before the first frame update
    void Start()
    {
        m_adManager.Init();
    }

    // Update is called once per frame
    void Update()
    {
        
    }


    public void watchvideo(){
        m_adManager.ShowVideoAD("测试", () => {

            Debug.Log("视频回调成功！！！");


        });
    }

    public void watchfullvideo(){
        // The defaults pause the game until the fullscreen ad answers.
        m_adManager.ShowFullScenesAd();
    }

    public void watchbanner(){        
        m_adManager.ShowBanner();
    }
    public void desbanner(){
               
        m_adManager.DesBanner();
    }

    public void watchinstall(){
        // isStopGame is left false, so the game keeps running behind the interstitial.
        m_adManager.ShowInterstitalAd(() => {
            Debug.Log("插屏成功");

        },() => {


            Debug.Log("插屏失败");
        });
    }

}
