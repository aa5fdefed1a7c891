/*
 * Internal enum of five conditions: in array, in object, property, not-a-property, and value.
 */
namespace LitJson
{
    internal enum Condition
    {
        InArray,
        InObject,
        NotAProperty,
        Property,
        Value
    }
}
