<%@ Control Language="C#" AutoEventWireup="false" Inherits="ZalneLix.PropertyAgent.SEOUP.Plugin.PropertyAgentPluginEdit" %>
<%@ Import Namespace="DotNetNuke.Services.Localization" %>
<table>
    <tr>
        <td><%= Localization.GetString("_lblCapitalsURLToSmallLetters", LocalResourceFile) %></td>
        <td><asp:CheckBox ID="_chbCapitalsURLToSmallLetters" runat="server" /></td>
    </tr>
    <tr>
        <td><%= Localization.GetString("_lblDefaultCustomField", LocalResourceFile) %></td>
        <td><asp:DropDownList ID="_ddlDefaultCustomField" runat="server" /></td>
    </tr>
</table>
<p>
    <asp:LinkButton ID="_lnkUpdate" runat="server" />
    <asp:Button ID="_btnDeleteRules" runat="server" />
</p>
