/*
 * Declares the nine kinds of value a parsed field can hold.
 */
namespace Engine.Parser
{
    public enum FieldType
    {
        String,
        DateTime,
        Numeric,
        Boolean,
        Record,
        Table,
        Binary,
        Null,
        Sequence
    }
}
