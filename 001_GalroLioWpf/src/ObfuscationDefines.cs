namespace GalroLio.Wpf
{
    /// <summary>
    /// Feature names given to the obfuscator's [Obfuscation] attributes.
    /// </summary>
    public static class ObfuscationDefines
    {
        public static class ObfuscationFeatures
        {
            /// <summary>
            /// Members that WPF bindings reach by name.
            /// </summary>
            public const string WpfBinding = "wpf-binding";
        }
    }
}
