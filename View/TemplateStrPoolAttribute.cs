/// <summary>
/// An attribute type with no members or logic of its own.
/// </summary>
public class TemplateStrPoolAttribute : System.Attribute{ }
