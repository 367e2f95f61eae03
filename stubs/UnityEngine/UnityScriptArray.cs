// Replacement for UnityScript's runtime Array (UnityScript.Lang.Array): a list that keeps what is pushed.
namespace UnityScript.Lang
{
    public class Array : System.Collections.Generic.List<object>
    {
        public void Push(object value)
        {
            Add(value);
        }
    }
}
