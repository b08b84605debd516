/*
 * Grammar symbols for the LitJson parser. Numbering starts just above Char.MaxValue, so no symbol
 * shares a value with any char code.
 */
namespace LitJson
{
    internal enum ParserToken
    {
        None = System.Char.MaxValue + 1,
        Number,
        True,
        False,
        Null,
        CharSeq,
        Char,

        Text,
        Object,
        ObjectPrime,
        Pair,
        PairRest,
        Array,
        ArrayPrime,
        Value,
        ValueRest,
        String,

        End,

        Epsilon
    }
}
