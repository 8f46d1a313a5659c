/*
 * Service-side SIO identity that passes true to its base constructor and adds a ServerId.
 */
using GalroLio.Common;

namespace JaldaNo;

public class SioServiceIdentity : RaSioIdentity
{
    public string ServerId;

    public SioServiceIdentity() : base(true)
    {
    }
}
