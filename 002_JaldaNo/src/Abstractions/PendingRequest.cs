/*
 * A small mutable value that pairs a text with a code. HasValue looks only at Text, so a nonzero
 * Code with null or empty Text still counts as empty.
 */
namespace Abstractions
{
    /// <summary>
    /// Because this is a struct, calling Set or Clear on a copy leaves the original value
    /// unchanged.
    /// </summary>
    public struct PendingRequest
    {
        public string Text;

        public int Code;

        public void Set(string text, int code)
        {
            Text = text;
            Code = code;
        }

        public void Clear()
        {
            Text = null;
            Code = 0;
        }

        public bool HasValue
        {
            get
            {
                return !string.IsNullOrEmpty(Text);
            }
        }
    }
}
