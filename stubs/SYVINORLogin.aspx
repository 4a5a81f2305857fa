<%@ Page Language="C#" %>
<%-- Stand-in for the program's sign-in page, another part of the program: it takes the employee code it is
     given into the session and goes back to the report page. --%>
<script runat="server">
    protected void btnLogin_Click(object sender, EventArgs e)
    {
        Session["EmpCode"] = txtEmpCode.Text;
        Response.Redirect("~/Default.aspx");
    }
</script>
<!DOCTYPE html>
<html>
<body>
    <form runat="server">
        Employee code
        <asp:TextBox ID="txtEmpCode" runat="server" />
        <asp:Button ID="btnLogin" runat="server" Text="Sign in" OnClick="btnLogin_Click" />
    </form>
</body>
</html>
