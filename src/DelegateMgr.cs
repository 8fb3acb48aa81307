/// <summary>
/// Global event hooks. Callers must check for null before invoking, since no subscriber may be set.
/// </summary>
public class DelegateMgr
{
    public delegate void NonePrarm();

    public delegate void OnePrarm<T>(T t);

    public delegate void GameStateChange(GameState gameState);

    public static NonePrarm flyEnd;
    public static GameStateChange gameStateChange;
    public static NonePrarm refershGold;
    public static NonePrarm soundChange;
    public static NonePrarm strengthchange;
    public static OnePrarm<float> screenChange;
    public static NonePrarm refershlefttime;
}
