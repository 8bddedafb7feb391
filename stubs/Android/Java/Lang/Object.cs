// Stand-in for Java.Lang.Object and Java.Lang.String of Mono.Android (no Android runtime here):
// the base of the platform's objects, as the head project's code casts and passes them.
namespace Java.Lang
{
    /// <summary>
    /// Base of every object the platform hands out (system services, task results).
    /// </summary>
    public class Object
    {
    }

    /// <summary>
    /// A text handed back by the platform as an object (a task's result).
    /// </summary>
    public class String : Object
    {
        readonly string _value;

        public String(string value)
        {
            _value = value;
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
