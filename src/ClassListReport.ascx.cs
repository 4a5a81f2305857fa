/*
 * Drives a class-list report screen. Cascading filter lists for university, academic year,
 * department, stream or central stream, and semester are filled from one stored procedure, with a
 * flag parameter choosing each query. The submit button sends the chosen filters to a server
 * report shown in ReportViewer1. Each list change rebinds the lists below it, and BindDepartment
 * feeds BindStream, BindCentralStream and BindSemester in that order. The report type picks the
 * "CL" path, which uses streams and allows "All", or the "CS" path, which uses one central stream;
 * an "All" choice (value "0") is expanded to a comma-joined list of every value in that list.
 */
using Microsoft.Reporting.WebForms;
using Microsoft.ReportingServices.Interfaces;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


public partial class Controls_ClassListReport : System.Web.UI.UserControl
{

    /// <summary>
    /// Single connection shared by every Select method; it is built from the configured connection
    /// string when the control is created, so a missing entry makes construction fail.
    /// </summary>
    SqlConnection oCon = new SqlConnection(ConfigurationManager.ConnectionStrings["WelbeNiaConnectionString"].ToString());
    Commom objComm = new Commom();


    /// <summary>
    /// A request without an employee code in session is sent to the login page before any list is
    /// bound; lists are built only on the first load, and later changes come from the event
    /// handlers.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        if(Session["EmpCode"] == null)
        {
            Response.Redirect("~/SYVINORLogin.aspx");
            return;
        }
     
        if (!IsPostBack)
        {            
            BindLists();
        }
    }

    /// <summary>
    /// Like the other Select methods, calls the shared stored procedure with a flag naming the
    /// query and returns the first result table; if anything throws it returns null, which the Bind
    /// methods assign straight to DataSource.
    /// </summary>
    public DataTable SelectAcadamicYear()
    {
        try
        {
            List<SqlParameter> parms = new List<SqlParameter>();

            parms.Add(new SqlParameter("@flag", "SelectMBAMCAYear"));

            return SqlHelper.ExecuteDataset(oCon, CommandType.StoredProcedure, "WelbeNia..SPClassWiseReport", parms.ToArray()).Tables[0];
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// universityID may be one id or a comma-joined list such as "0,1,2" built by BindDepartment.
    /// </summary>
    public DataTable SelectDepartment(string universityID)
    {
        try
        {
            List<SqlParameter> parms = new List<SqlParameter>();

            parms.Add(new SqlParameter("@flag", "SelectMBAMCADept"));
            parms.Add(new SqlParameter("@UnivId", universityID));
            return SqlHelper.ExecuteDataset(oCon, CommandType.StoredProcedure, "WelbeNia..SPClassWiseReport", parms.ToArray()).Tables[0];
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    public DataTable SelectUniversity()
    {
        try
        {
            List<SqlParameter> parms = new List<SqlParameter>();

            parms.Add(new SqlParameter("@flag", "SelectMBAMCAUni"));

            return SqlHelper.ExecuteDataset(oCon, CommandType.StoredProcedure, "WelbeNia..SPClassWiseReport", parms.ToArray()).Tables[0];
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// DeptId is the comma-joined department list from BindStream, for example "0,3,7" when "All"
    /// is chosen.
    /// </summary>
    public DataTable SelectStream(string DeptId)
    {
        try
        {
            List<SqlParameter> parms = new List<SqlParameter>();

            parms.Add(new SqlParameter("@flag", "SelectMBAMCAStream"));
            parms.Add(new SqlParameter("@DeptId", DeptId));
            return SqlHelper.ExecuteDataset(oCon, CommandType.StoredProcedure, "WelbeNia..SPClassWiseReport", parms.ToArray()).Tables[0];
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// Receives the same department list as SelectStream, under a separate flag for central
    /// streams.
    /// </summary>
    public DataTable SelectCentralStream(string DeptId)
    {
        try
        {
            List<SqlParameter> parms = new List<SqlParameter>();

            parms.Add(new SqlParameter("@flag", "SelectMBAMCACentralStream"));
            parms.Add(new SqlParameter("@DeptId", DeptId));
            return SqlHelper.ExecuteDataset(oCon, CommandType.StoredProcedure, "WelbeNia..SPClassWiseReport", parms.ToArray()).Tables[0];
        }
        catch (Exception ex)
        {
            return null;
        }
    }

    /// <summary>
    /// streamIds is either the comma-joined stream list (CL) or a single central stream id (CS), as
    /// chosen in BindSemester.
    /// </summary>
    public DataTable SelectSemester(string streamIds)
    {
        try
        {
            List<SqlParameter> parms = new List<SqlParameter>();

            parms.Add(new SqlParameter("@flag", "SelectMBAMCASemester"));
            parms.Add(new SqlParameter("@Stream", streamIds));
            return SqlHelper.ExecuteDataset(oCon, CommandType.StoredProcedure, "WelbeNia..SPClassWiseReport", parms.ToArray()).Tables[0];
        }
        catch (Exception ex)
        {
            return null;
        }
    }


    /// <summary>
    /// Rebuilds the top of the cascade: universities get a leading "All" row with value "0", the
    /// academic year has no "All" row and starts on its first row, and BindDepartment then fills
    /// everything below from the current university.
    /// </summary>
    private void BindLists()
    {
        ddlUniversity.Items.Clear();
        ddlUniversity.DataSource = SelectUniversity();
        ddlUniversity.DataTextField = "University";
        ddlUniversity.DataValueField = "UniversityId";
        ddlUniversity.DataBind();
        // Inserted after DataBind, so the bound rows do not replace it.
        ddlUniversity.Items.Insert(0, new ListItem("All", "0"));


        ddlAcademicYear.Items.Clear();
        ddlAcademicYear.DataSource = SelectAcadamicYear();
        ddlAcademicYear.DataTextField = "AcademicYearPrint";
        ddlAcademicYear.DataValueField = "AcademicYear";
        ddlAcademicYear.DataBind();
        ddlAcademicYear.SelectedIndex = 0;

        BindDepartment();
    }

    /// <summary>
    /// Builds the department id list, rebinds streams with an "All" row, then refreshes semesters
    /// from the new streams; an empty or null department value leaves only the "Select Stream"
    /// placeholder.
    /// </summary>
    protected void BindStream()
    {
        if(ddlDepartment.SelectedValue != null && ddlDepartment.SelectedValue != "")
        {
            string DeptIds = "";

            if (ddlDepartment.SelectedValue == "0")
            {
                // With "All" chosen, every item value is joined, including the "0" of the All row
                // itself: items "0","3","7" give "0,3,7".
                DeptIds = string.Join(",", ddlDepartment.Items.Cast<ListItem>().Select(i => i.Value));
            }
            else
            {
                // Otherwise only the items flagged Selected are joined, so a single selection "3"
                // gives "3".
                DeptIds = string.Join(",", ddlDepartment.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value));
            }

            // Empty when no item is flagged selected; the stream list then falls back to its
            // placeholder.
            if(DeptIds.Length > 0)
            {
                ddlStream.Items.Clear();
                ddlStream.DataSource = SelectStream(DeptIds);
                ddlStream.DataTextField = "StreamShortName";
                ddlStream.DataValueField = "StreamID";
                ddlStream.DataBind();
                ddlStream.Items.Insert(0, new ListItem("All", "0"));
                // Runs after the stream rebind, so BindSemester reads the fresh stream list.
                BindSemester();
            }
            else
            {
                ddlStream.Items.Clear();
                ddlStream.Items.Insert(0, new ListItem("Select Stream", "0"));
            }
            
        }
        else
        {
            ddlStream.Items.Clear();
            ddlStream.Items.Insert(0, new ListItem("Select Stream", "0"));
        }
    }

    /// <summary>
    /// Same shape as BindStream but for central streams. It does not call BindSemester, and its "0"
    /// row is a placeholder rather than "All". An empty selected value is not rejected up front; it
    /// gives an empty id list and ends on the placeholder.
    /// </summary>
    protected void BindCentralStream()
    {
        if (ddlDepartment.SelectedValue != null)
        {
            string DeptIds = "";

            if (ddlDepartment.SelectedValue == "0")
            {
                DeptIds = string.Join(",", ddlDepartment.Items.Cast<ListItem>().Select(i => i.Value));
            }
            else
            {
                DeptIds = string.Join(",", ddlDepartment.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value));
            }

            if (!string.IsNullOrEmpty(DeptIds))
            {
                ddlCentralStream.Items.Clear();
                ddlCentralStream.DataSource = SelectCentralStream(DeptIds);
                ddlCentralStream.DataTextField = "CentralStreamShortName";
                ddlCentralStream.DataValueField = "CentralStreamId";
                ddlCentralStream.DataBind();
                ddlCentralStream.Items.Insert(0, new ListItem("Select Central Stream", "0"));
            }
            else
            {
                ddlCentralStream.Items.Clear();
                ddlCentralStream.Items.Insert(0, new ListItem("Select Central Stream", "0"));
            }

        }
        else
        {
            ddlCentralStream.Items.Clear();
            ddlCentralStream.Items.Insert(0, new ListItem("Select Central Stream", "0"));
        }
    }

    /// <summary>
    /// Fills departments for the chosen university, or for every university under "All", and
    /// inserts "All". It then cascades into streams, central streams and semesters. BindSemester
    /// runs here again after BindStream has already run it, and the report type decides which list
    /// it reads.
    /// </summary>
    protected void BindDepartment()
    {
        string UniversityIds = "";
        if (ddlUniversity.SelectedValue != null)
        {
            if(ddlUniversity.SelectedValue == "0")
            {
                // University items "0","1","2" with "All" chosen give "0,1,2".
                UniversityIds  = string.Join(",", ddlUniversity.Items.Cast<ListItem>().Select(i => i.Value));
            }
            else
            {
                UniversityIds = string.Join(",", ddlUniversity.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value));
            }

            if (!string.IsNullOrEmpty(UniversityIds))
            {
                ddlDepartment.Items.Clear();
                ddlDepartment.DataSource = SelectDepartment(UniversityIds);
                ddlDepartment.DataTextField = "DepartmentName";
                ddlDepartment.DataValueField = "DepartmentId";
                ddlDepartment.DataBind();
                ddlDepartment.Items.Insert(0, new ListItem("All", "0"));
                BindStream();
                BindCentralStream();
                BindSemester();
            }
            else
            {
                ddlDepartment.Items.Clear();
                ddlDepartment.Items.Insert(0, new ListItem("Select Department", "0"));
            }
        }
        else
        {
            ddlDepartment.Items.Clear();
            ddlDepartment.Items.Insert(0, new ListItem("Select Department", "0"));
        }
    }

    /// <summary>
    /// Takes semester ids from the list that matches the report type. "CL" joins stream values the
    /// same way BindStream joins departments, and "CS" takes the single central stream value. Any
    /// other type leaves the id list empty, so only the placeholder is shown.
    /// </summary>
    protected void BindSemester()
    {
        string StreamIds = "";

        if(ddlReportType.SelectedValue == "CL")
        {
            if (ddlStream.SelectedValue != null)
            {
                if (ddlStream.SelectedValue == "0")
                {
                    StreamIds = string.Join(",", ddlStream.Items.Cast<ListItem>().Select(i => i.Value));
                }
                else
                {
                    StreamIds = string.Join(",", ddlStream.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value));
                }
            }
        }
        else if (ddlReportType.SelectedValue == "CS")
        {
            if (ddlCentralStream.SelectedValue != null)
            {
                // The central stream placeholder value "0" is not empty, so it reaches
                // SelectSemester as "0".
                StreamIds = ddlCentralStream.SelectedValue;
            }
        }        

        if (!string.IsNullOrEmpty(StreamIds))
        {
            ddlSemester.Items.Clear();
            ddlSemester.DataSource = SelectSemester(StreamIds);
            ddlSemester.DataTextField = "SemesterName";
            ddlSemester.DataValueField = "SemesterID";
            ddlSemester.DataBind();
            ddlSemester.Items.Insert(0, new ListItem("Select Semester", "0"));
            // The placeholder stays selected, and submit rejects the form until a real semester is
            // picked.
            ddlSemester.SelectedIndex = 0;
        }
        else
        {
            ddlSemester.Items.Clear();
            ddlSemester.Items.Insert(0, new ListItem("Select Semester", "0"));
        }
    }

    /// <summary>
    /// Switching report type drops any rendered report, shows the stream or central stream panel to
    /// match, and rebuilds the whole cascade; a type other than "CS" or "CL" leaves panel
    /// visibility as it was.
    /// </summary>
    protected void ddlReportType_SelectedIndexChanged(object sender, EventArgs e)
    {
        ReportViewer1.LocalReport.DataSources.Clear();
        ReportViewer1.Reset();
        if (ddlReportType.SelectedValue.Equals("CS"))
        {
            dvCentrlStream.Visible = true;
            dvStream.Visible = false;
        }
        else if (ddlReportType.SelectedValue.Equals("CL"))
        {
            dvCentrlStream.Visible = false;
            dvStream.Visible = true;
        }

        // Placeholders are set first; BindLists below rebinds the university, year and
        // department chain from scratch.
        ddlDepartment.Items.Clear();
        ddlDepartment.Items.Insert(0, new ListItem("Select", "0"));

        ddlSemester.Items.Clear();
        ddlSemester.Items.Insert(0, new ListItem("Select Semester", "0"));


        if (ddlReportType.SelectedValue.Equals("CS"))
        {
            ddlCentralStream.Items.Clear();
            ddlCentralStream.Items.Insert(0, new ListItem("Select Central Stream", "0"));
        }
        else if (ddlReportType.SelectedValue.Equals("CL"))
        {
            ddlStream.Items.Clear();
            ddlStream.Items.Insert(0, new ListItem("Select Stream", "0"));
        }
            BindLists();
    }
    /// <summary>
    /// A stream change affects only the semester list.
    /// </summary>
    protected void ddlStream_SelectedIndexChanged(object sender, EventArgs e)
    {
        BindSemester();
    }

    /// <summary>
    /// Under "CS" this is the path that fills semesters for the chosen central stream.
    /// </summary>
    protected void ddlCentralStream_SelectedIndexChanged(object sender, EventArgs e)
    {
        BindSemester();
    }

    /// <summary>
    /// A university change rebuilds departments and everything below them.
    /// </summary>
    protected void ddlUniversity_SelectedIndexChanged(object sender, EventArgs e)
    {
        BindDepartment();
    }

    /// <summary>
    /// Rebinds only the list for the current report type. Only the CL path reaches BindSemester,
    /// through BindStream, so in CS mode the semester list keeps its items until the central stream
    /// changes.
    /// </summary>
    protected void ddlDepartment_SelectedIndexChanged(object sender, EventArgs e)
    {
        if (!string.IsNullOrEmpty(ddlDepartment.SelectedValue))
        {
            if (ddlReportType.SelectedValue.Equals("CS"))
            {
                BindCentralStream();
            }
            else if (ddlReportType.SelectedValue.Equals("CL"))
            {
                BindStream();
            }
        }
    }

    #region RDLC EXPORTS OPTIONS

    /// <summary>
    /// Walks the rendering extensions offered by the server report and hides each one whose name is
    /// in this list; every other format keeps its visibility.
    /// </summary>
    public void DisableUnwantedExportFormatsReport()
    {
        foreach (var extension in ReportViewer1.ServerReport.ListRenderingExtensions())
        {
            if (extension.Name == "XML" || extension.Name == "MHTML" || extension.Name == "CSV" || extension.Name == "RGDI" || extension.Name == "HTML4.0" || extension.Name == "HTML3.2" || extension.Name == "NULL")
            {
                ReflectivelySetVisibilityFalse(extension);
            }
        }
    }
    /// <summary>
    /// Reads the non-public m_serverExtension field by reflection and clears Visible on the
    /// Extension it holds; a missing field or a value of another type leaves the format unchanged.
    /// </summary>
    private void ReflectivelySetVisibilityFalse(RenderingExtension extension)
    {
        FieldInfo fi = extension.GetType().GetField("m_serverExtension", BindingFlags.Instance | BindingFlags.NonPublic);
        if (fi != null)
        {
            Extension ext = fi.GetValue(extension) as Extension;
            if (ext != null)
            {
                ext.Visible = false;
            }
        }
    }

    #endregion

    /// <summary>
    /// Returns the filters to their first rows, unchecks the cancelled-records box, then refreshes
    /// and resets the viewer so no report stays on screen.
    /// </summary>
    protected void btnClear_Click(object sender, EventArgs e)
    {
        ddlAcademicYear.SelectedIndex = 0;
        ddlUniversity.SelectedIndex = 0;
        // The department, stream, central stream and semester lists are bound again for "All",
        // before a set index of theirs would pick that item out of the fresh rows.
        BindDepartment();
        ddlDepartment.SelectedIndex = 0;
        // Stream is reset even in CS mode; the central stream list stays as BindDepartment bound
        // it.
        ddlStream.SelectedIndex = 0;
        ddlSemester.SelectedIndex = 0;
        Chkcancled.Checked = false;

        ReportViewer1.ServerReport.Refresh();
        ReportViewer1.Reset();

    }
    /// <summary>
    /// Checks the filters for the selected report type, then points the viewer at the server,
    /// credentials and report path from app settings and passes the parameters. Any exception along
    /// the way, from a missing setting to rendering, ends in one generic alert.
    /// </summary>
    protected void btnSubmit_Click(object sender, EventArgs e)
    {
        try
        {
            // Read before the viewer reset; a null selection becomes an empty string.
            string academicYear = ddlAcademicYear.SelectedValue != null ? ddlAcademicYear.SelectedValue : "";            
            string semesterId = ddlSemester.SelectedValue != null ? ddlSemester.SelectedValue : "";
            
            List<Microsoft.Reporting.WebForms.ReportParameter> parms = new List<Microsoft.Reporting.WebForms.ReportParameter>();
            
            
            // Reset clears the previous report, so the URL, credentials and path set below apply
            // to a fresh one.
            this.ReportViewer1.Reset();
            this.ReportViewer1.ServerReport.ReportServerUrl = new Uri(System.Configuration.ConfigurationManager.AppSettings["ReportServerAddress"].ToString());
            // User name and password come from app settings, and the domain argument is an empty
            // string.
            ReportViewer1.ServerReport.ReportServerCredentials = new CustomReportCredentials(System.Configuration.ConfigurationManager.AppSettings["ReportServerUserName"].ToString(), System.Configuration.ConfigurationManager.AppSettings["ReportServerPassword"].ToString(), "");

            if (ddlReportType.SelectedValue.Equals("CL"))
            {
                // Each failed check registers a client alert under a new GUID key, so every
                // registration has its own key, and returns before any parameter is set.
                if(string.IsNullOrEmpty(ddlUniversity.SelectedValue))
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Select University','error'); }});", true);
                    return;
                }

                if (string.IsNullOrEmpty(ddlDepartment.SelectedValue))
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Select Department','error'); }});", true);
                    return;
                }

                if (string.IsNullOrEmpty(ddlStream.SelectedValue))
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Select Stream','error'); }});", true);
                    return;
                }

                // Stream "0" means "All" and passes, but semester "0" is the placeholder and is
                // rejected.
                if (string.IsNullOrEmpty(ddlSemester.SelectedValue) || ddlSemester.SelectedValue == "0")
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Select Semester','error'); }});", true);
                    return;
                }

                string StreamIds = ddlStream.SelectedValue != null ? ddlStream.SelectedValue : "";
                // Same expansion as BindStream: "All" with items "0","11","12" yields "0,11,12";
                // otherwise the selected stream id alone is sent.
                if (ddlStream.SelectedValue != null)
                {
                    if(ddlStream.SelectedValue == "0")
                    {
                        StreamIds = string.Join(",", ddlStream.Items.Cast<ListItem>().Select(i => i.Value));
                    }
                    else
                    {
                        StreamIds = string.Join(",", ddlStream.Items.Cast<ListItem>().Where(i => i.Selected).Select(i => i.Value));
                    }
                }
               

                ReportViewer1.ServerReport.ReportPath = ConfigurationManager.AppSettings["WelbeNiaReports"].ToString() + "ReportViewAdmission";

                parms = new List<Microsoft.Reporting.WebForms.ReportParameter>();
                parms.Add(new ReportParameter("StreamID", StreamIds));
                parms.Add(new ReportParameter("SemesterID", semesterId));
                parms.Add(new ReportParameter("AcademicYear", academicYear));
                // IsCancel is sent as "1" or "0" from the checkbox.
                if(Chkcancled.Checked)
                {
                    parms.Add(new ReportParameter("IsCancel", "1"));
                }
                else
                {
                    parms.Add(new ReportParameter("IsCancel", "0"));
                }
            }
            else if(ddlReportType.SelectedValue.Equals("CS"))
            {
                if (string.IsNullOrEmpty(ddlUniversity.SelectedValue))
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Select University','error'); }});", true);
                    return;
                }

                if (string.IsNullOrEmpty(ddlDepartment.SelectedValue))
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Select Department','error'); }});", true);
                    return;
                }

                // Central stream "0" is its placeholder, not "All", so it is rejected as well as empty.
                if (string.IsNullOrEmpty(ddlCentralStream.SelectedValue) || ddlCentralStream.SelectedValue == "0")
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Select Central Stream','error'); }});", true);
                    return;
                }

                if (string.IsNullOrEmpty(ddlSemester.SelectedValue) || ddlSemester.SelectedValue == "0")
                {
                    ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Select Semester','error'); }});", true);
                    return;
                }


                ReportViewer1.ServerReport.ReportPath = ConfigurationManager.AppSettings["WelbeNiaReports"].ToString() + "SubjectwiseAssignStudentList";

                parms = new List<Microsoft.Reporting.WebForms.ReportParameter>();
                parms.Add(new ReportParameter("AcademicYear", academicYear));                
                parms.Add(new ReportParameter("CentralStreamID", ddlCentralStream.SelectedValue));
                parms.Add(new ReportParameter("SemesterID", semesterId));
                // Passes the university's display text, not its id, so with "All" chosen the
                // report receives the text "All".
                parms.Add(new ReportParameter("University", ddlUniversity.SelectedItem.Text));

            }


            // If the report type is neither CL nor CS, parms is still the empty list created
            // above.
            ReportViewer1.ServerReport.SetParameters(parms.ToArray());
            ReportViewer1.ServerReport.Refresh();


        }
        catch(Exception ex)
        {
            // The exception detail is dropped; the user sees only this alert.
            ScriptManager.RegisterClientScriptBlock(this.Page, this.Page.GetType(), Guid.NewGuid().ToString(), "$(document).ready(function () {{ MsgAlert('','Report could not be shown','error'); }});", true);
        }
    }
}
