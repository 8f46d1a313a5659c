using System.Threading;
using System.Runtime.Versioning;

namespace GalroLio.Base;

public class MacSync : ISync
{
    //
    //  Define a Global mutex arround a sync object name
    //
    public Mutex CreateGlobalMutex(bool initiallyOwned, string name, out bool createdNew)
    {
        // The name is passed through unchanged and no access rule is applied.
        return new Mutex(initiallyOwned, name, out createdNew);
    }
}
