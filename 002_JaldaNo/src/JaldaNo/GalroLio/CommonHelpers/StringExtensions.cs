namespace GalroLio.CommonHelpers
{
    public static class StringExtensions
    {
        /// <summary>
        /// "DOMAIN\user" and "user@domain" give "user".
        /// </summary>
        public static string GetUserNameWithoutDomain(this string userName)
        {
            if (string.IsNullOrEmpty(userName)) return userName;
            var slash = userName.LastIndexOf('\\');
            if (slash >= 0) return userName.Substring(slash + 1);
            var at = userName.IndexOf('@');
            return at > 0 ? userName.Substring(0, at) : userName;
        }
    }
}
