// Stand-in for the helper that starts the product's console program with a command in a
// Windows user session. Without Windows sessions nothing is started (pid 0).
namespace GalroLio.WinApi
{
    public static class RaCmdStarter
    {
        public static int WinStart(string command, int sessionId, bool wait, bool visible) => 0;
    }
}
