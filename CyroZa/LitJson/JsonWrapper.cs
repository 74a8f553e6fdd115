/*
 * Declares a parameterless factory that creates a new IJsonWrapper.
 */
namespace LitJson
{
    public delegate IJsonWrapper WrapperFactory();
}
