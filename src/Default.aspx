<%@ Page Language="C#" %>
<%@ Register Src="~/ClassListReport.ascx" TagPrefix="uc" TagName="ClassListReport" %>
<script runat="server">
    // Called after the control's events, so that the formats it hides hold for what this request shows.
    protected void Page_PreRender(object sender, EventArgs e)
    {
        ClassList.DisableUnwantedExportFormatsReport();
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Class list report</title>
    <script src="/javascript/jquery/jquery.min.js"></script>
    <script>
        function MsgAlert(title, text, type) {
            alert(text);
        }
    </script>
</head>
<body>
    <form runat="server">
        <asp:ScriptManager ID="ScriptManager1" runat="server" />
        <uc:ClassListReport ID="ClassList" runat="server" />
    </form>
</body>
</html>
