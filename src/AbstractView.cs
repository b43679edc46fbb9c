/*
 * Base Unity view that stores its view manager and then calls the IsInitialized hook; both Log
 * overloads do nothing unless a subclass overrides them.
 */
using UnityEngine;

public abstract class AbstractView : MonoBehaviour, View
{
    protected ViewManager vM;

    public void Initialize(ViewManager vM_)
    {
        vM = vM_;
        IsInitialized();
    }

    public virtual void IsInitialized()
    {
    }

    public virtual void Log(string output)
    {
    }

    public virtual void Log(string output, int logType)
    {
    }
}
