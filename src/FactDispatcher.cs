/*
 * Binds a Fact instance to a reflected method; Call invokes that method with the given arguments
 * and treats a null result, such as a void method returns, as true.
 */
using System.Reflection;

public class FactDispatcher
{
	Fact factInterface;
	MethodInfo methodInfo;

	public FactDispatcher(Fact fI, MethodInfo mI)
	{
		factInterface = fI;
		methodInfo = mI;
	}

	public Fact GetFactInterface()
	{
		return factInterface;
	}

	public MethodInfo GetMethodInfo()
	{
		return methodInfo;
	}

    // This forwards to the function
    public bool Call(object[] paras)
    {
    	object obj;

        if ((obj = methodInfo.Invoke(factInterface, paras)) == null) 
        {
        	return true;
        }

        return (bool) obj; 
    }


}
