public static class UIViewId
{
    /// <summary>
    /// The names double as view names, because views are created and found by ToString.
    /// </summary>
    public enum Launcher
    {
        Login,
        ChangeName,
        Home,
        GameDetail
    }
}
