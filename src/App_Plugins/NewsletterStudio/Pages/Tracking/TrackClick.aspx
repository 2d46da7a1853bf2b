<%@ Page Language="C#" AutoEventWireup="true" Inherits="NewsletterStudio.App_Plugins.NewsletterStudio.Pages.Tracking.TrackClick" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title></title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
