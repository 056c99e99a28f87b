/*
 * Scans the source once from left to right, skipping whitespace and choosing a token kind from the
 * first character: a digit starts a number, a letter or underscore starts an identifier, a quote
 * starts a text, and anything else must match a symbol. Each token keeps its start offset, which
 * appears in parse error messages. An unmatched character or a missing closing quote throws
 * ParseException.
 */
using System.Text;
using Engine.Scripting2.Parsing;

namespace Engine.Parser.Syntax.Tokens;

/// <summary>
/// Splits a FlowScript source into tokens, ending with one End token. Texts are quoted with ' or ",
/// and a backslash takes the next character as it is.
/// </summary>
public static class Tokenizer
{
    // Longer symbols first, so "<=" is not read as "<" and "=".
    private static readonly string[] Symbols =
        ["...", "==", "!=", "<=", ">=", "&&", "||", "(", ")", "[", "]", "{", "}", ",", ".", ":", "?", "@", "=", "+", "-", "*", "/", "!", "<", ">"];

    public static IReadOnlyList<Token> Tokenize(string source)
    {
        var tokens = new List<Token>();
        var i = 0;
        while (true)
        {
            while (i < source.Length && char.IsWhiteSpace(source[i]))
                i++;
            // Reached both for an empty or blank source and after the last token, so the End
            // token's position is the source length.
            if (i == source.Length)
            {
                tokens.Add(new Token(TokenKind.End, "end of script", i));
                return tokens;
            }

            var start = i;
            var c = source[i];
            if (char.IsDigit(c))
            {
                // A dot continues a number only when a digit follows it: "1.5" is one token, while
                // "1.foo" gives Number "1", Symbol "." and Identifier "foo".
                while (i < source.Length && (char.IsDigit(source[i]) || source[i] == '.' && i + 1 < source.Length && char.IsDigit(source[i + 1])))
                    i++;
                tokens.Add(new Token(TokenKind.Number, source[start..i], start));
            }
            else if (char.IsLetter(c) || c == '_')
            {
                while (i < source.Length && (char.IsLetterOrDigit(source[i]) || source[i] == '_'))
                    i++;
                tokens.Add(new Token(TokenKind.Identifier, source[start..i], start));
            }
            else if (c is '\'' or '"')
            {
                var text = new StringBuilder();
                // The loop stops only at the same quote character that opened the text, so a text
                // in ' may hold an unescaped ".
                for (i++; i < source.Length && source[i] != c; i++)
                    text.Append(source[i] == '\\' && i + 1 < source.Length ? source[++i] : source[i]);
                // Equal to the length only when no closing quote was found; otherwise the
                // post-increment steps past the closing quote.
                if (i++ == source.Length)
                    throw new ParseException($"Unterminated text at {start}");
                tokens.Add(new Token(TokenKind.Text, text.ToString(), start));
            }
            else
            {
                // The first entry in Symbols that matches at i wins, and near the end of the
                // source a longer symbol fails to match, so a trailing "." still reads as ".".
                var symbol = Symbols.FirstOrDefault(s => string.CompareOrdinal(source, i, s, 0, s.Length) == 0)
                    ?? throw new ParseException($"Unexpected '{c}' at {start}");
                i += symbol.Length;
                tokens.Add(new Token(TokenKind.Symbol, symbol, start));
            }
        }
    }
}
