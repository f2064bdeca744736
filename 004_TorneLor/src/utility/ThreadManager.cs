/*
 * Declares ThreadManager, an empty class with only a parameterless constructor.
 */
namespace TorneLor.utility
{
    public class ThreadManager
    {
        public ThreadManager()
        {
        }
    }
}
