/// <summary>
/// Three web-service modes: Matches, MyApplications and MatchApplications.
/// </summary>
public enum WebServiceMode
{
    Matches,
    MyApplications,
    MatchApplications
}
