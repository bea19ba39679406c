// Stand-in for Java.Lang (Mono.Android): the base of Java objects and the Java exceptions the stand-in throws.
namespace Java.Lang
{
    /// <summary>
    /// Base of every object handed over from the Java side.
    /// </summary>
    public class Object
    {
    }

    /// <summary>
    /// A Java exception, seen from C#.
    /// </summary>
    public class Throwable : System.Exception
    {
        public Throwable(string message) : base(message)
        {
        }
    }

    public class RuntimeException : Throwable
    {
        public RuntimeException(string message) : base(message)
        {
        }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException(string message) : base(message)
        {
        }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException(string message) : base(message)
        {
        }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException(string message) : base(message)
        {
        }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException(string message) : base(message)
        {
        }
    }
}
