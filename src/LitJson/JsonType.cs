/*
 * Enumerates JSON value kinds, splitting numbers into four separate numeric types.
 */
namespace LitJson
{
  public enum JsonType
  {
    None,

    Object,
    Array,
    String,
    Int,
    Long,
    Single,
    Double,
    Boolean,
  }
}
