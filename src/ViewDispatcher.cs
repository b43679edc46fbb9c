/*
 * Pairs one view object with one reflected method so that a caller can invoke that method on that
 * view by passing only the argument array.
 */
using UnityEngine;
using System.Reflection;

public class ViewDispatcher
{
    View viewInterface;
    MethodInfo methodInfo;

    public ViewDispatcher(View vI, MethodInfo mI)
    {
        viewInterface = vI;
        methodInfo = mI;
    }

    public View GetViewInterface()
    {
        return viewInterface;
    }

    public MethodInfo GetMethodInfo()
    {
        return methodInfo;
    }

    public void Call(object[] paras)
    {
        methodInfo.Invoke(viewInterface, paras);
    }

}
