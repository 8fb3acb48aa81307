/// <summary>
/// Config row base whose Id GetDataById matches against.
/// </summary>
public class DataConfigBase<K>
{
    public K Id { get; set; }
}
