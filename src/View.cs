/// <summary>
/// Contract for views: initialization with a ViewManager plus two logging calls.
/// </summary>
public interface View
{
    void Initialize(ViewManager vM);
    void Log(string output);
    void Log(string output, int logType);
}
