/// <summary>
/// Static delegate fields serve as global events; GameMgr and timeaxismanager invoke them only when
/// a handler is attached.
/// </summary>
public class DelegateMgr
{
    public delegate void NoneParam();

    public delegate void OneParam<T>(T t);

    public delegate void GameStateChange(GameState gameState);

    public static NoneParam flyEnd;
    public static GameStateChange gameStateChange;
    public static NoneParam refreshGold;
    public static NoneParam soundChange;
    public static NoneParam strengthchange;
    public static OneParam<float> screenChange;
    public static NoneParam refreshlefttime;
}
