namespace ElbeRix.Framework.Util;

public static class Fun
{
    /// <summary>
    /// Does nothing; stands where an action is required.
    /// </summary>
    public static void Nop()
    {
    }

    public static void Nop<T>(T _)
    {
    }
}
