// Stand-in for the engine's file transfer (it moves files between the sides of a session), which the
// first commit doesn't hold. With no engine there are no transfers to end.
namespace GalroLio.FileTransfer
{
    public static class FileTransfer
    {
        public static void Terminate()
        {
        }
    }
}
