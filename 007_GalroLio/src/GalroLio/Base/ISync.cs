using System.Threading;
using System.Runtime.Versioning;

namespace GalroLio.Base;

/// <summary>
/// Implementations are chosen by operating system in BaseOsObjects.
/// </summary>
public interface ISync
{
    //
    //  Define a Global mutex arround a sync object name
    //
    Mutex CreateGlobalMutex(bool initiallyOwned, string name, out bool createdNew);
}
