/// <summary>
/// 资源路径
/// </summary>
public class PathConfig
{
    /// <summary>
    /// Each format string has a single {0} placeholder.
    /// </summary>
    public static string FacePath = "Face/face{0}";
    public static string MusicPath = "Sound/{0}";
    public static string EfPath = "Effect/{0}";
}
