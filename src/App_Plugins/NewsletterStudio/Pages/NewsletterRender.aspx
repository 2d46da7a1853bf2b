<%@ Page Language="C#" AutoEventWireup="true" Inherits="NewsletterStudio.App_Plugins.NewsletterStudio.Pages.NewsletterRender" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="div" runat="server"></div>
    </form>
</body>
</html>
