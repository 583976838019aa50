/// <summary>A group of list rows, such as the items of one downloaded playlist.</summary>
public class ItemGroup
{
    public ItemGroup(string name)
    {
        Name = name;
    }

    /// <summary>
    /// Fixed at construction.
    /// </summary>
    public string Name { get; private set; }
}
