namespace Engine.Parser.Syntax.Tokens;

/// <summary>
/// One token of a FlowScript source; Text holds a text literal without its quotes and escapes.
/// </summary>
public sealed record Token(TokenKind Kind, string Text, int Position)
{
    public bool Is(string symbol) => Kind == TokenKind.Symbol && Text == symbol;
}
