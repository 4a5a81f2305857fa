<%@ Control Language="C#" AutoEventWireup="true" CodeFile="ClassListReport.ascx.cs" Inherits="Controls_ClassListReport" %>
<%@ Register Assembly="Microsoft.ReportViewer.WebForms" Namespace="Microsoft.Reporting.WebForms" TagPrefix="rsweb" %>
<div>
    Report type
    <asp:DropDownList ID="ddlReportType" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlReportType_SelectedIndexChanged">
        <asp:ListItem Text="Class list" Value="CL" />
        <asp:ListItem Text="Subject-wise student list" Value="CS" />
    </asp:DropDownList>
    Academic year
    <asp:DropDownList ID="ddlAcademicYear" runat="server" />
    University
    <asp:DropDownList ID="ddlUniversity" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlUniversity_SelectedIndexChanged" />
    Department
    <asp:DropDownList ID="ddlDepartment" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlDepartment_SelectedIndexChanged" />
    <div id="dvStream" runat="server">
        Stream
        <asp:DropDownList ID="ddlStream" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlStream_SelectedIndexChanged" />
    </div>
    <div id="dvCentrlStream" runat="server" visible="false">
        Central stream
        <asp:DropDownList ID="ddlCentralStream" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddlCentralStream_SelectedIndexChanged" />
    </div>
    Semester
    <asp:DropDownList ID="ddlSemester" runat="server" />
    <asp:CheckBox ID="Chkcancled" runat="server" Text="Include cancelled" />
    <asp:Button ID="btnSubmit" runat="server" Text="Submit" OnClick="btnSubmit_Click" />
    <asp:Button ID="btnClear" runat="server" Text="Clear" OnClick="btnClear_Click" />
</div>
<rsweb:ReportViewer ID="ReportViewer1" runat="server" />
