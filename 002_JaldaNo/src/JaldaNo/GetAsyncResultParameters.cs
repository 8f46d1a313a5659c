namespace JaldaNo
{
    using System;
    using System.Reflection;

    [Serializable]
    [Obfuscation]
    public class GetAsyncResultParameters
    {
        public string RequestId;
        public int TimeoutMilliseconds;
    }
}
