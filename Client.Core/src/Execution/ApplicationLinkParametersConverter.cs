/*
 * Turns string link parameters into a typed variable environment for a parameter record type. Each
 * record member is looked up by name, checked against whether it is required, and parsed from text
 * into a value of the member's primitive type. Missing required members and values that cannot be
 * parsed raise link-specific exceptions. A type that is not a record gives an empty environment.
 */
using Client.Core.Error;
using Engine.Scripting2;
using Engine.Scripting2.Runtime;
using Engine.Scripting2.Typing;
using ElbeRix.Framework.Util;
using System.Globalization;

namespace Client.Core.Execution;

public static class ApplicationLinkParametersConverter
{
    /// <summary>
    /// Exact ISO-like patterns; FFFFFFF allows zero to seven fractional digits, and the second
    /// pattern has no zone designator, so under DateTimeStyles.None such input takes the local
    /// offset.
    /// </summary>
    private static readonly string[] DateFormats = new[]
    {
        "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFZ",
        "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF",
        "yyyy-MM-dd'T'HH:mm:ss.FFFFFFFK"
    };

    public static IEnvironment<Value> CreateEnvironmentFromLinkParameters(
        Tau parameterRecordType,
        IReadOnlyDictionary<string, string?> linkParameters)
    {
        if (!parameterRecordType.IsRecord(out var record))
            return EmptyEnvironment<Value>.Instance;

        var environment = new MutableDictionaryEnvironment<Value>();
        foreach (var (field, type) in record.Members)
        {
            // An absent optional member is skipped and never written, so any default value is left
            // to whatever reads the environment.
            if (!linkParameters.TryGetValue(field, out var value))
            {
                if (IsMemberRequired(record, field, type))
                {
                    throw new LinkMissingRequiredStartParameterException("Missing required parameter " + field);
                }

                continue;
            }

            // For a nullable member an explicit null is stored as the Null value, and a non-null
            // value is parsed against the inner type.
            if (type.IsNullable(out var innerTypeOrNull))
            {
                if (value == null)
                {
                    environment.Write(field, ValueFactory.Instance.Null());
                }
                else if (TryParseToValue(innerTypeOrNull, value).TryGetValue(out var result))
                {
                    environment.Write(field, result);
                }
            }
            else if (TryParseToValue(type, value).TryGetValue(out var result))
            {
                environment.Write(field, result);
            }
            else
            {
                // A null value for a non-nullable member reaches this branch because
                // TryParseToValue returns None for null.
                throw value == null
                    ? new LinkStartingParameterMismatchedException("Value cannot be null for " + field)
                    : new LinkStartingParameterMismatchedException("Mismatched parameter for " + field + ", expected " + type.Name);
            }
        }
        return environment;
    }

    private static IMaybe<Value> TryParseToValue(Tau expectedType, string? value)
    {
        if (value is null)
        {
            return new None<Value>();
        }

        // The order of checks matters: an unknown primitive matches the text check first, so it is
        // always stored as text.
        if (expectedType.IsTextOrUnknownPrimitive())
        {
            return new Some<Value>(ValueFactory.Instance.Text(value));
        }

        // bool.TryParse ignores case, so "true" and "False" are both accepted, while "yes" fails
        // and falls through to the later checks.
        if (expectedType.IsBooleanOrUnknownPrimitive() && bool.TryParse(value, out var boolean))
        {
            return new Some<Value>(ValueFactory.Instance.Boolean(boolean));
        }

        if (expectedType.IsDateOrUnknownPrimitive()
            && DateTimeOffset.TryParseExact(value, DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var dateTime))
        {
            return new Some<Value>(ValueFactory.Instance.DateTime(dateTime));
        }

        // Parsed with the invariant culture, so "3.5" becomes the number 3.5 whatever the device
        // locale.
        if (expectedType.IsNumberOrUnknownPrimitive() && decimal.TryParse(value, CultureInfo.InvariantCulture, out var number))
        {
            return new Some<Value>(ValueFactory.Instance.Number(number));
        }

        return new None<Value>();
    }

    /// <summary>
    /// A member counts as required only when it is not optional, has no default value and its type
    /// is not nullable.
    /// </summary>
    private static bool IsMemberRequired(IComplexContents content, string fieldName, Tau type)
    {
        return !content.IsOptional(fieldName)
            && content.MemberDefaultValue(fieldName).IsNone
            && !type.IsNullable();
    }
}
