// Stand-in for the code protector's runtime (string table, virtual machine, release tracking). It
// decodes nothing and runs no protected body, so no licence is ever proven by it.
using System;

public class u
{
    public readonly object ht = new object();
    public bool hw;
    public object hu;
}

public class cg
{
}

public static class es
{
    public static object ayc(string key)
    {
        return null;
    }

    public static void aye(string key)
    {
    }
}

public static class ee
{
    /// <summary>Returns the id's decimal digits; the protected text is not decoded.</summary>
    public static string awh(int id)
    {
        return id.ToString();
    }
}

public class dk
{
    private static readonly dk instance = new dk();

    public static dk asv()
    {
        return instance;
    }

    public static object asw()
    {
        return null;
    }

    /// <summary>A protected body with a result; its code is not available, so it always fails.</summary>
    public object ajt(object context, string body, object[] args)
    {
        throw new NotSupportedException("Protected code is not available.");
    }

    /// <summary>A protected generic body; its code is not available, so it always fails.</summary>
    public object afq(object context, string body, object[] args, Type[] typeArgs, object a, object b)
    {
        throw new NotSupportedException("Protected code is not available.");
    }

    /// <summary>A protected body without a result; its code is not available, so it always fails.</summary>
    public void arg(object context, string body, object[] args)
    {
        throw new NotSupportedException("Protected code is not available.");
    }
}
