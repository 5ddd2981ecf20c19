/// <summary>
/// One HTTP request in flight: polled until IsDone, then Text holds the body or Error the failure.
/// </summary>
public interface ICommunicationBus
{
    bool IsDone { get; }
    string Text { get; }
    string Error { get; }
    string Url { get; }
}
