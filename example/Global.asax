<%@ Application Language="C#" %>
<%@ Import Namespace="ZalneLix.PropertyAgent.SEOUP.Plugin" %>
<script runat="server">
    // Stand-in for the ZalneLix SEO URL provider's part: it enables the plug-in at start and, on each request,
    // asks it for the DNN URL behind a friendly URL and rewrites the request to it.
    private const string PageExtension = ".aspx";
    private const string ReplaceChar = "-";

    void Application_Start(object sender, EventArgs e)
    {
        string exceptionMsg = "";
        if (!new SEOPlugin().Enable42x(PageExtension, ReplaceChar, true, ref exceptionMsg))
        {
            throw new InvalidOperationException(exceptionMsg);
        }
    }

    void Application_BeginRequest(object sender, EventArgs e)
    {
        string parsedUrl;
        int httpStatus;
        if (new SEOPlugin().ParseRewriteUrlEx42x(Request.Url.Authority + Request.Path, Request.Url.Query, out parsedUrl, PageExtension, ReplaceChar, true, out httpStatus))
        {
            Context.RewritePath(parsedUrl);
        }
    }
</script>
