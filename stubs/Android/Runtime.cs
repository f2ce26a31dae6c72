// Stand-in for Android (Mono.Android): the runtime types.
using System;

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
    }
}

namespace Java.Lang
{
    /// <summary>
    /// Empty here, while Mono.Android's Java.Lang.Object wraps a handle to a Java object.
    /// </summary>
    public class Object
    {
    }
}
