/*
 * Receives progress as a count out of a total, with a success flag.
 */
namespace FidoUniversal.db {
    public interface IDatabaseProgressListener
    {
        void OnProgress(int progress, int total, bool success);
    }
}
