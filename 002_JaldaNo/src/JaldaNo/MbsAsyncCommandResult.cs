namespace JaldaNo
{
    using System;
    using System.Reflection;
    using Newtonsoft.Json;

    [Serializable]
    [Obfuscation]
    public class MbsAsyncCommandResult
    {
        public string RequestId;
        public string ProgressState;

        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
