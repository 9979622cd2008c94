/// <summary>
/// Stand-in for the protector's hidden-string loader: it returns the id's decimal digits. The
/// hidden texts are not decoded.
/// </summary>
public static class ResourceStringLoader
{
    public static string GetString(int id)
    {
        return id.ToString();
    }
}
