/// <summary>
/// Struct carrying a single string message field.
/// </summary>
public struct MySignal
{
    public string message;
}
