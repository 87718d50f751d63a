<%@ Page Language="C#" AutoEventWireup="true" %>
<%@ Import Namespace="ZalneLix.PropertyAgent.SEOUP.Plugin" %>
<script runat="server">
    // Stand-in for DotNetNuke's Default.aspx: shows the tab and query the page was reached with, the friendly URL
    // that the plug-in gives for this DNN URL, and the module's settings control for the module named by mid.
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        int moduleId;
        if (int.TryParse(Request.QueryString["mid"], out moduleId))
        {
            PropertyAgentPluginEdit settings = (PropertyAgentPluginEdit)LoadControl("~/DesktopModules/ZalneLix.PropertyAgent.SEOUP.Plugin/PropertyAgentEdit.ascx");
            settings.ModuleId = moduleId;
            ModulePane.Controls.Add(settings);
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // as DNN does, a page reached by its friendly URL posts back to that URL
        Form.Action = Request.RawUrl;
        TabIdLabel.Text = Server.HtmlEncode(Request.QueryString["TabId"]);
        QueryLabel.Text = Server.HtmlEncode(Request.QueryString.ToString());
        string friendlyUrl;
        if (new SEOPlugin().ParseUrl42x("http://" + Request.Url.Authority + "/Default.aspx?" + Request.QueryString, out friendlyUrl, ".aspx", "-", true))
        {
            FriendlyLink.NavigateUrl = "http://" + friendlyUrl;
            FriendlyLink.Text = Server.HtmlEncode(friendlyUrl);
        }
    }
</script>
<!DOCTYPE html>
<html>
<head><title>Property Agent SEO URL plug-in: example</title></head>
<body>
    <form id="Form" runat="server">
        <p>TabId: <asp:Label ID="TabIdLabel" runat="server" /></p>
        <p>Query: <asp:Label ID="QueryLabel" runat="server" /></p>
        <p>Friendly URL: <asp:HyperLink ID="FriendlyLink" runat="server" /></p>
        <asp:PlaceHolder ID="ModulePane" runat="server" />
    </form>
</body>
</html>
