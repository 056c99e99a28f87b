/*
 * A recursive-descent parser over the token list. Reader holds the tokens and a cursor, and Whole
 * runs one rule and then requires the End token. Expression climbs the precedence levels down to
 * prefixes, primaries and postfix chains. Type and RecordType read types, and record defaults are
 * parsed as expressions and evaluated at once. Next never moves past End, so a rule that runs out
 * of input keeps seeing End and fails through Unexpected.
 */
using System.Globalization;
using Engine.Parser.Syntax.Tokens;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;

namespace Engine.Scripting2.Parsing;

/// <summary>
/// Reads FlowScript: literals (<c>1.5</c>, <c>'text'</c>, <c>true</c>, <c>null</c>, <c>@'2024-03-01T10:00:00+01:00'</c>),
/// variables, <c>a.b</c>, <c>a['b']</c>, calls <c>f(x)</c>, the operators of <see cref="Operation"/> and
/// <see cref="Unary"/>, sequences <c>[1, 2]</c>, records <c>{a: 1, 'b c': 2}</c> and lambdas <c>{ state.a }</c>.
/// Types are <c>text number boolean datetime binary null any</c>, <c>T?</c>, <c>[T]</c> and records
/// <c>{a: text, b?: number, c: boolean = true, ...}</c>, where <c>...</c> makes the record open.
/// Throws <see cref="ParseException"/> on anything else.
/// </summary>
public sealed class ExpressionParser
{
    /// <summary>
    /// Index 0 binds loosest. Operators in one level are left-associative through the while loop in
    /// Expression, so 1 - 2 - 3 parses as (1 - 2) - 3.
    /// </summary>
    private static readonly string[][] Levels = [["||"], ["&&"], ["==", "!="], ["<", ">", "<=", ">="], ["+", "-"], ["*", "/"]];

    /// <summary>
    /// Maps each type name token to its type through the type's Name.
    /// </summary>
    private static readonly Dictionary<string, Tau> TypeNames = new[] { Tau.Text, Tau.Number, Tau.Boolean, Tau.DateTime, Tau.Binary, Tau.Null, Tau.Any }
        .ToDictionary(t => t.Name);

    /// <summary>
    /// The parser holds no state; each parse builds a new Reader, so the shared instance can be
    /// reused.
    /// </summary>
    public static ExpressionParser Instance { get; } = new();

    public FlowExpression ParseExpression(string source) => new Reader(source).Whole(r => r.Expression());

    public FlowExpression ParseType(string source) => new TypeExpression(new Reader(source).Whole(r => r.Type()));

    private sealed class Reader(string source)
    {
        /// <summary>
        /// Tokenizing happens at construction, so a bad character throws ParseException before any
        /// rule runs.
        /// </summary>
        private readonly IReadOnlyList<Token> _tokens = Tokenizer.Tokenize(source);
        private int _next;

        private Token Peek => _tokens[_next];

        public T Whole<T>(Func<Reader, T> read)
        {
            var result = read(this);
            // Rejects leftover tokens, so "1 2" fails at the 2 instead of silently returning 1.
            return Peek.Kind == TokenKind.End ? result : throw Unexpected();
        }

        /// <summary>
        /// For "1 + 2 * 3", the level of "+" reads 1, sees "+", and reads its right side one level
        /// deeper, where 2 * 3 is grouped first.
        /// </summary>
        public FlowExpression Expression(int level = 0)
        {
            if (level == Levels.Length)
                return Prefixed();
            var left = Expression(level + 1);
            while (Peek.Kind == TokenKind.Symbol && Levels[level].Contains(Peek.Text))
                left = new Operation(Next().Text, left, Expression(level + 1));
            return left;
        }

        public Tau Type()
        {
            var type = Next() switch
            {
                { Kind: TokenKind.Identifier } name when TypeNames.TryGetValue(name.Text, out var named) => named,
                var open when open.Is("[") => Then(new SequenceTau(Type()), "]"),
                var open when open.Is("{") => RecordType(),
                var other => throw Unexpected(other),
            };
            // Each trailing "?" wraps the type again, so number?? nests NullableTau twice.
            while (Accept("?"))
                type = new NullableTau(type);
            return type;
        }

        /// <summary>
        /// Prefixes nest and apply to a whole postfix chain, so -a.b negates a.b, and -1 is a Unary
        /// over the literal 1 rather than a negative literal.
        /// </summary>
        private FlowExpression Prefixed() =>
            Peek.Is("!") || Peek.Is("-") ? new Unary(Next().Text, Prefixed()) : Postfix(Primary());

        /// <summary>
        /// Loops so chains such as a.b[0](x) build up from left to right.
        /// </summary>
        private FlowExpression Postfix(FlowExpression target)
        {
            while (true)
            {
                if (Accept("."))
                    target = new Member(target, Expect(TokenKind.Identifier).Text);
                else if (Accept("["))
                    target = new Index(target, Then(Expression(), "]"));
                else if (Accept("("))
                {
                    var arguments = new List<FlowExpression>();
                    Items(")", () => arguments.Add(Expression()));
                    target = new Call(target, arguments);
                }
                else
                    return target;
            }
        }

        private FlowExpression Primary()
        {
            var factory = ValueFactory.Instance;
            var token = Next();
            // true, false and null are read as keywords, any other identifier as a variable, and @
            // must be followed by a text that DateTimeOffset parses with the invariant culture.
            return token switch
            {
                { Kind: TokenKind.Number } => new Literal(factory.Number(decimal.Parse(token.Text, CultureInfo.InvariantCulture)), Tau.Number),
                { Kind: TokenKind.Text } => new Literal(factory.Text(token.Text), Tau.Text),
                { Kind: TokenKind.Identifier, Text: "true" or "false" } => new Literal(factory.Boolean(token.Text == "true"), Tau.Boolean),
                { Kind: TokenKind.Identifier, Text: "null" } => new Literal(factory.Null(), Tau.Null),
                { Kind: TokenKind.Identifier } => new Variable(token.Text),
                _ when token.Is("@") => new Literal(factory.DateTime(DateTimeOffset.TryParse(Expect(TokenKind.Text).Text, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                    ? date : throw new ParseException($"No date-time at {token.Position}")), Tau.DateTime),
                _ when token.Is("(") => Then(Expression(), ")"),
                _ when token.Is("[") => Sequence(),
                _ when token.Is("{") => Braces(),
                _ => throw Unexpected(token),
            };
        }

        private SequenceLiteral Sequence()
        {
            var items = new List<FlowExpression>();
            Items("]", () => items.Add(Expression()));
            return new SequenceLiteral(items);
        }

        // After "{", a name and ":" start a record and "}" ends the empty one; anything else is a lambda.
        private FlowExpression Braces()
        {
            // Looks one token past the current one: { a: 1 } is a record, {} is the empty record,
            // and { state.a } is a lambda. The lookahead stays in bounds because Peek is then a
            // name, so End still follows it.
            if (!Peek.Is("}") && !(Peek.Kind is TokenKind.Identifier or TokenKind.Text && _tokens[_next + 1].Is(":")))
                return Then(new Lambda(Expression()), "}");
            var fields = new Dictionary<string, FlowExpression>();
            Items("}", () =>
            {
                var name = Name();
                Expect(":");
                // A member name given twice is a parse error, reported at the second occurrence.
                if (!fields.TryAdd(name.Text, Expression()))
                    throw new ParseException($"Member '{name.Text}' twice at {name.Position}");
            });
            return new RecordLiteral(fields);
        }

        private Tau RecordType()
        {
            var members = new Dictionary<string, Tau>();
            var optional = new HashSet<string>();
            var defaults = new Dictionary<string, Value>();
            var open = false;
            Items("}", () =>
            {
                // "..." is one item of the list, so it can sit among the members, separated by
                // commas, and makes the record open.
                if (Accept("..."))
                {
                    open = true;
                    return;
                }
                var name = Name().Text;
                if (Accept("?"))
                    optional.Add(name);
                Expect(":");
                members[name] = Type();
                if (Accept("="))
                    defaults[name] = Expression().Evaluate(EmptyEnvironment<Value>.Instance, [], new RuntimeOptions()).Result;
            });
            return new RecordTau(members, optional, defaults, open);
        }

        /// <summary>
        /// Record keys may be identifiers or quoted texts, so {'b c': 1} is accepted.
        /// </summary>
        private Token Name() => Peek.Kind is TokenKind.Identifier or TokenKind.Text ? Next() : throw Unexpected();

        /// <summary>
        /// Accepts an empty list or comma-separated items; a trailing comma fails because the item
        /// rule then meets the closing symbol.
        /// </summary>
        private void Items(string close, Action item)
        {
            if (Accept(close))
                return;
            do
                item();
            while (Accept(","));
            Expect(close);
        }

        /// <summary>
        /// The caller's argument has already been parsed when this runs, so the closing symbol is
        /// required after it.
        /// </summary>
        private T Then<T>(T result, string close)
        {
            Expect(close);
            return result;
        }

        private bool Accept(string symbol)
        {
            if (!Peek.Is(symbol))
                return false;
            _next++;
            return true;
        }

        private void Expect(string symbol)
        {
            if (!Accept(symbol))
                throw Unexpected();
        }

        private Token Expect(TokenKind kind) => Peek.Kind == kind ? Next() : throw Unexpected();

        /// <summary>
        /// At End the cursor stays put and End is returned again.
        /// </summary>
        private Token Next() => _tokens[Peek.Kind == TokenKind.End ? _next : _next++];

        /// <summary>
        /// For the End token the message reads "Unexpected end of script at" followed by the source
        /// length.
        /// </summary>
        private ParseException Unexpected(Token? token = null) =>
            new($"Unexpected {(token ?? Peek).Text} at {(token ?? Peek).Position}");
    }
}
