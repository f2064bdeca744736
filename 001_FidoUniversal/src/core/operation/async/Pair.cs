namespace FidoUniversal.core.operation.async
{
    /// <summary>
    /// Two values sent together to the interface as "first" and "second".
    /// </summary>
    public class Pair<F, S>
    {
        public readonly F first;
        public readonly S second;

        public Pair(F first, S second)
        {
            this.first = first;
            this.second = second;
        }
    }
}
