using System;

/// <summary>
/// A news item: its kind, who caused it and its payload. Items sort by age, newest first.
/// </summary>
public interface INewsItem : IComparable<INewsItem>
{
    NewsType Type { get; }
    SimplePlayer ByWhom { get; }
    AttackNewsData AttackData { get; }
    StealNewsData StealData { get; }
    int SecondsAgo { get; }
}
