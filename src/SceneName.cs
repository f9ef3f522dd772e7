/// <summary>
/// Holds four scene names as shared read-only strings.
/// </summary>
public static class SceneName 
{
    public static readonly string Loading = "Loading";
    public static readonly string Login = "Login";
    public static readonly string Map = "Map";
    public static readonly string Game = "Game";
}
