namespace Client.Shared.FlexboxEngine
{
    public static class FlexLayoutEngine
    {
        /// <summary>The default layout engine, backed by the ZalriTix layout engine.</summary>
        public static IFlexLayoutEngine Default { get; } = new ZalriTixFlexLayoutEngine();
    }
}
