/*
 * Declares a parameterless delegate type that returns an IJsonWrapper.
 */
namespace LitJson
{
  public delegate IJsonWrapper WrapperFactory ();
}
