namespace FidoUniversal.domain.js
{
    /// <summary>
    /// Wraps a value handed back to the page as the data of a message.
    /// </summary>
    public class JSResult<T>
    {
        public T result;

        public JSResult(T result)
        {
            this.result = result;
        }
    }
}
