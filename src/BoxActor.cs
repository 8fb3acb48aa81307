using System;
using UnityEngine;

public class BoxActor : SceneObj
{
    public BoxData config;
    public TextMesh text;
    private bool isEnable = true;
    private float targetY;
    private JumpCorl jumpCorl = new JumpCorl();
    private Color startColor;
    public Player ownerPlayer;
    public bool isUseSkill;
    private Animator anim;

    private bool toDown;
    /// <summary>
    /// Called with the box position on every frame while a move runs.
    /// </summary>
    public Action<Vector3> jumpCallBack;

    //抖动时间间隔
    private float oneTimes = 0.2f;
    //抖动次数
    private int shakeTimes = 6;
    
    public void SetDownY(float y)
    {
        targetY = y;
    }

    public float GetDownY()
    {
        return targetY;
    }

    public override void Init()
    {
        base.Init();        
        text = transform.Find("Word").GetComponent<TextMesh>();
        // Kept so the blink can return the text to its first color.
        startColor = text.color;
        anim = gameObject.GetComponent<Animator>();
    }

    public void SetConfig(BoxData boxData)
    {
        config = boxData;
        text.text = boxData.word;
        // A new word starts with the box disabled and its text hidden.
        SetBoxEnable(false, true);
    }

    public void SetBoxEnable(bool isEnable, bool setText)
    {
        this.isEnable = isEnable;
        if (setText)
        {
            text.gameObject.SetActive(isEnable);
        }
    }
    

    public override void Recycle()
    {
        base.Recycle();
    }

    public void ToRemove(float time, int index)
    {
        // An inactive box is already removed; returning keeps the effect and sound from playing
        // twice.
        if (!gameObject.activeSelf)
        {
            return;
        }

        text.gameObject.SetActive(false);

        // The sound name is capped at 4: index 2 gives disappear2, and index 5 or above gives
        // disappear4.
        string sound = "disappear";
        if (index < 5)
        {
            sound += index;
        }
        else
        {
            sound += 4;
        }
        if (anim != null)
        {
            // With an animator, the effect waits time seconds and the box hides 0.2 s after it, so
            // staggered time values make a row vanish in order. Without an animator the box hides
            // and sounds at once.
            StartCoroutine(Tools.DelayDeal(time, () =>
            {
                anim.SetBool("showEf", true);

                Vector3 boxPos = transform.position;
            
            GameObject mapgm = MonoSingleton<MapMgr>.Instance.gameObject;

                Tools.PlayEffectByName("ef_box_disappear", boxPos, Vector3.zero, mapgm, 1.5f, null, false);
                // Only funType 2 with isUseSkill set swaps in the explosion effect and bomb sound;
                // every other case plays the indexed disappear sound.
                if (config.funType == 1)
                {
                    MonoSingleton<SoundMgr>.Instance.PlaySound(sound);
                }
                else if (config.funType == 2)
                {
                    if (isUseSkill)
                    {
                        Tools.PlayEffectByName("ef_player_explosion", boxPos, Vector3.zero, mapgm, 1.5f, null, false);
                        MonoSingleton<SoundMgr>.Instance.PlaySound(MusicName.bomb);
                    }
                    else
                    {
                        MonoSingleton<SoundMgr>.Instance.PlaySound(sound);
                    }
                }
                else if (config.funType == 3)
                {
                    MonoSingleton<SoundMgr>.Instance.PlaySound(sound);
                }
                else
                {
                    MonoSingleton<SoundMgr>.Instance.PlaySound(sound);
                }

                StartCoroutine(Tools.DelayDeal(0.2f, () => { gameObject.SetActive(false); }));
            }));
        }
        else
        {
            gameObject.SetActive(false);
            MonoSingleton<SoundMgr>.Instance.PlaySound(sound);
        }
    }

    public void ToFly(Action action)
    {
        toDown = true;
        // Gravity -100 is set on the shared jumpCorl before the jump starts.
        this.jumpCorl.SetGravity(-100);
        this.jumpCorl.SetJump(gameObject, targetY, (bool succ) =>
        {
            toDown = false;
            action?.Invoke();
        });
    }

    public void ToDown(Action action = null)
    {
        toDown = true;
        this.jumpCorl.SetJump(gameObject, targetY, (bool succ) =>
        {
            toDown = false;
            action?.Invoke();
        });
    }

    void Update()
    {
        if (toDown)
        {
            this.jumpCorl.JumpUpdate();
            jumpCallBack?.Invoke(this.transform.position);
        }

        if (textShake)
        {
            // Dividing by oneTimes makes each leg take 0.2 s. Lerp starts from the current color,
            // not from the leg's first color, so the change eases in quickly rather than linearly.
            colorShakeTimer += Time.deltaTime / oneTimes;
            colorShakeTimer = colorShakeTimer > 1 ? 1 : colorShakeTimer;
            text.color = Color.Lerp(text.color, targetColor, colorShakeTimer);
            if (colorShakeTimer >= 1)
            {
                this.colorShakeTimer = 0;
                this.curShakeTimes++;

                if (colorIndex == 1)
                {
                    targetColor = startColor;
                    colorIndex = 0;
                }
                else
                {
                    targetColor = Color.red;
                    colorIndex = 1;
                }

                // Six legs alternate between red and the start color, so the text peaks red three
                // times over about 1.2 s, then snaps back to startColor.
                if (curShakeTimes >= shakeTimes)
                {
                    text.color = startColor;
                    textShake = false;
                }
            }
        }
    }

    private bool textShake;
    private float colorShakeTimer;
    private Color targetColor;
    private int colorIndex;
    private int curShakeTimes;

    /// <summary>
    /// Calling this during a blink resets the count, so the six legs start over. ownerPlayer must
    /// be set before it runs.
    /// </summary>
    public void ShowErrorColor()
    {
        textShake = true;
        colorShakeTimer = 0;
        targetColor = Color.red;
        colorIndex = 1;
        curShakeTimes = 0;
        if (ownerPlayer.isMainPlayer)
        {
            MonoSingleton<SoundMgr>.Instance.PlaySound("error");
        }
    }
}
