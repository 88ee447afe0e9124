/*
 * Defines an empty attribute class that adds no members to Attribute.
 */
namespace System.Xaml
{
    public class XamlClassAttribute : Attribute { }
}
