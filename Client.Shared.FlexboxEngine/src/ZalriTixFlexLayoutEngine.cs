namespace Client.Shared.FlexboxEngine
{
    /// <summary>
    /// <see cref="IFlexLayoutEngine"/> backed by the ZalriTix layout engine. The caller supplies the tree and
    /// receives layout results.
    /// </summary>
    internal sealed class ZalriTixFlexLayoutEngine : IFlexLayoutEngine
    {
        public FlexLayoutResult CalculateLayout(FlexNode root, float viewportWidth, float viewportHeight,
            FlexLayoutDirection direction = FlexLayoutDirection.Ltr)
        {
            // The caller's tree is converted first, and layout runs on the converted nodes, not on
            // the FlexNode tree.
            ZalriTix.Node node = ZalriTixFlexNodeConverter.ToZalriTixNode(root);
            node.CalculateLayout(viewportWidth, viewportHeight, ZalriTixFlexNodeConverter.ToZalriTixDirection(direction));
            // Results are read back from the laid-out nodes into a new tree that mirrors the shape
            // of the input.
            return ZalriTixFlexNodeConverter.ToFlexLayoutResult(node);
        }
    }
}
