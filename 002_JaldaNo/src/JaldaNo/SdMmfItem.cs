/*
 * Windows-only MmfItem that passes true, true, the id and the monitor index to the base
 * constructor and adds no behavior of its own.
 */
using System.Runtime.Versioning;
using GalroLio.Common.Sd;

namespace JaldaNo
{
    [SupportedOSPlatform("windows")]
    public class SdMmfItem : MmfItem
    {
        private const string ClsName = "SdMmfItem";

        public SdMmfItem(int id, int monitorIndex) : base(true, true, id, monitorIndex)
        {
        }
    }
}
