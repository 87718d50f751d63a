/*
 * Holds a Url and UrlRewrite pair of strings, both starting empty rather than null.
 */
namespace ZalneLix.PropertyAgent.SEOUP.Plugin.Utils
{
    public class CategoryLinks
    {
        public CategoryLinks()
        {
            Url = "";
            UrlRewrite = "";
        }

        public string Url { get; set; }
        public string UrlRewrite { get; set; }
    }
}
