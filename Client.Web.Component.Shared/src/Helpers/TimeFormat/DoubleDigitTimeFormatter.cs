/*
 * Repairs partly typed time strings so they follow a culture time format with two-digit hours and
 * minutes. The constructor pads single hour and minute specifiers and sets the hour range for a
 * 12- or 24-hour clock. FixToFormat walks the format and the input together. Each hour, minute or
 * designator token goes to a helper that appends a corrected value and returns the next input
 * index. Processing stops once the input runs out or a value is not yet decidable.
 */
using System.Text;

namespace Client.Web.Component.Shared.Helpers.TimeFormat;

public class DoubleDigitTimeFormatter
{
    private readonly string _format;
    private readonly string _am;
    private readonly string _pm;
    /// <summary>
    /// This is the highest first digit that may still be followed by a second hour digit. Larger
    /// digits are padded at once, so '3' becomes "03" on a 12-hour clock.
    /// </summary>
    private readonly char _maxIndeterminateHourDigit;
    private readonly int _maxHourValue;
    private readonly int _minHourValue;

    public DoubleDigitTimeFormatter(string format, string am, string pm)
    {
        var is24Hour = format.Contains('H');
        var hourChar = is24Hour ? 'H' : 'h';
        // A lone specifier is doubled, so "h:mm tt" becomes "hh:mm tt". FixToFormat relies on
        // every hour and minute token being two characters wide.
        if (format.Count(c => c == hourChar) == 1)
        {
            format = format.Insert(format.IndexOf(hourChar), hourChar.ToString());
        }
        if (format.Count(c => c == 'm') == 1)
        {
            format = format.Insert(format.IndexOf('m'), "m");
        }
        _format = format;
        _am = am;
        _pm = pm;
        _maxIndeterminateHourDigit = is24Hour ? '2' : '1';
        _minHourValue = is24Hour is false ? 1 : 0;
        _maxHourValue = is24Hour ? 23 : 12;
    }

    /// <summary>
    /// For "HH:mm" and input "0730", the hour helper appends "07" and the ':' literal is appended
    /// without consuming '3'. The minute helper then appends "30", giving "07:30".
    /// </summary>
    public string FixToFormat(ReadOnlySpan<char> incorrectString)
    {
        var stringBuilder = new StringBuilder();
        var formatIndex = 0;
        var inputIndex = 0;
        while (formatIndex < _format.Length)
        {
            if (inputIndex >= incorrectString.Length)
            {
                break;
            }
            switch (_format[formatIndex])
            {
                case 'H':
                case 'h':
                    (inputIndex, formatIndex) = (AppendFixToHour(stringBuilder, incorrectString, inputIndex), formatIndex + 2);
                    break;
                case 'm':
                    (inputIndex, formatIndex) = (AppendFixToMinute(stringBuilder, incorrectString, inputIndex), formatIndex + 2);
                    break;
                case 't':
                    (inputIndex, formatIndex) = (AppendAmPmFix(stringBuilder, incorrectString, inputIndex), formatIndex + 2);
                    break;
                default:
                    (inputIndex, formatIndex) = (AppendFormatChar(stringBuilder, _format[formatIndex], incorrectString, inputIndex), formatIndex + 1);
                    break;
            }
        }
        return stringBuilder.ToString();
    }

    private int AppendFixToHour(StringBuilder stringBuilder, ReadOnlySpan<char> incorrectString, int inputIndex)
    {
        var candidate = incorrectString.Slice(inputIndex, Math.Min(2, incorrectString.Length - inputIndex));
        var fix = GetFixForNumber(candidate, _maxIndeterminateHourDigit, _minHourValue, _maxHourValue);
        stringBuilder.Append(fix);
        // A fix of zero or one character means the hour is invalid or still ambiguous. Returning
        // the input length makes FixToFormat stop after this append.
        return fix.Length > 1 ? inputIndex + candidate.Length : incorrectString.Length;
    }

    private static int AppendFixToMinute(StringBuilder stringBuilder, ReadOnlySpan<char> incorrectString, int inputIndex)
    {
        var candidate = incorrectString.Slice(inputIndex, Math.Min(2, incorrectString.Length - inputIndex));
        var fix = GetFixForNumber(candidate, '5', 0, 59);
        stringBuilder.Append(fix);
        return fix.Length > 1 ? inputIndex + candidate.Length : incorrectString.Length;
    }

    private static ReadOnlySpan<char> GetFixForNumber(ReadOnlySpan<char> candidate, char maxIndeterminateDigit, int min, int max)
    {
        // For a single digit, a non-digit gives nothing and a digit up to the threshold is kept as
        // typed, since a second digit may follow. A higher digit is zero-padded.
        if (candidate.Length == 1)
        {
            if (char.IsDigit(candidate[0]) is false)
            {
                return Array.Empty<char>();
            }
            if (candidate[0] <= maxIndeterminateDigit)
            {
                return candidate;
            }
            return $"0{candidate[0]}".AsSpan();
        }
        // The lone digit is also clamped, so on a 12-hour clock "0:" becomes "01". The separator
        // is consumed here, and FixToFormat emits it again from the format.
        if (char.IsDigit(candidate[0]) && char.IsDigit(candidate[1]) is false)
        {
            // A single digit followed by a separator is padded, so "7:" becomes "07".
            return Math.Clamp(candidate[0] - '0', min, max).ToString("00").AsSpan();
        }
        if (int.TryParse(candidate, out var candidateInt) is false)
        {
            return Array.Empty<char>();
        }
        // Two digits inside the range are kept as typed, while out-of-range values are clamped, so
        // minutes "75" become "59".
        if (candidateInt >= min && candidateInt <= max)
        {
            return candidate;
        }
        return Math.Clamp(candidateInt, min, max).ToString().AsSpan();
    }

    /// <summary>
    /// The input is compared with both designators, ignoring case. A unique leader is appended in
    /// full, so "p" becomes "PM" when the designators are "AM" and "PM". A tie appends only the
    /// matched part of the input.
    /// </summary>
    private int AppendAmPmFix(StringBuilder stringBuilder, ReadOnlySpan<char> incorrectString, int inputIndex)
    {
        var rest = incorrectString.Slice(inputIndex);
        var maxLength = Math.Min(Math.Max(_am.Length, _pm.Length), rest.Length);
        var candidate = rest.Slice(0, maxLength);
        var amMatch = GetClosestMatchFromStart(candidate, _am.AsSpan());
        var pmMatch = GetClosestMatchFromStart(candidate, _pm.AsSpan());

        if (amMatch == pmMatch)
        {
            stringBuilder.Append(candidate.Slice(0, amMatch));
        }
        else
        {
            stringBuilder.Append(amMatch > pmMatch ? _am : _pm);
        }
        return inputIndex + amMatch == 0 && amMatch == pmMatch ? incorrectString.Length : Math.Max(amMatch, pmMatch);
    }

    /// <summary>
    /// Counts the leading characters that match, ignoring case, and stops at the first difference
    /// or at the end of either span.
    /// </summary>
    private static int GetClosestMatchFromStart(ReadOnlySpan<char> candidate, ReadOnlySpan<char> textToMatch)
    {
        var matchCount = 0;
        for (var i = 0; i < textToMatch.Length; i++)
        {
            if (i >= candidate.Length || char.ToLowerInvariant(candidate[i]) != char.ToLowerInvariant(textToMatch[i]))
            {
                break;
            }
            matchCount++;
        }
        return matchCount;
    }

    /// <summary>
    /// The literal is always emitted, but input is consumed only when it matches, which inserts
    /// separators the user skipped.
    /// </summary>
    private static int AppendFormatChar(StringBuilder stringBuilder, char c, ReadOnlySpan<char> incorrectString, int inputIndex)
    {
        stringBuilder.Append(c);
        if (incorrectString[inputIndex] != c)
        {
            return inputIndex;
        }
        return inputIndex + 1;
    }
}
