/*
 * Kinds of token; the tokenizer ends every token list with exactly one End.
 */
namespace Engine.Parser.Syntax.Tokens;

public enum TokenKind
{
    Number,
    Text,
    Identifier,
    Symbol,
    End,
}
