/// <summary>
/// A list item that a search text can filter.
/// </summary>
public interface IFilterable
{
}
