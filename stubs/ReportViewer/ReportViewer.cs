// Stand-in for the report viewer (Microsoft.Reporting.WebForms), which no package registry serves here,
// and whose report server can't be had. It asks no server: after ServerReport.Refresh() with a report path
// it shows what it was asked for, the server, the user, the report, its parameters and the export formats
// that stay visible, until Reset().
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.ReportingServices.Interfaces;

namespace Microsoft.Reporting.WebForms
{
    public interface IReportServerCredentials
    {
        ICredentials NetworkCredentials { get; }
    }

    public class ReportParameter
    {
        public ReportParameter(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public string Name { get; private set; }
        public string Value { get; private set; }
    }

    public class RenderingExtension
    {
        // Read by name, as the control reads it.
        private Extension m_serverExtension = new Extension();

        internal RenderingExtension(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
        internal bool Visible { get { return m_serverExtension.Visible; } }
    }

    public class LocalReport
    {
        public LocalReport()
        {
            DataSources = new List<object>();
        }

        public IList<object> DataSources { get; private set; }
    }

    public class ServerReport
    {
        static readonly string[] ServerExtensions = { "XML", "NULL", "CSV", "ATOM", "PDF", "RGDI", "HTML4.0", "HTML5", "MHTML", "EXCEL", "EXCELOPENXML", "IMAGE", "WORD", "WORDOPENXML" };

        readonly ReportViewer viewer;
        readonly List<ReportParameter> parameters = new List<ReportParameter>();
        readonly RenderingExtension[] extensions = ServerExtensions.Select(n => new RenderingExtension(n)).ToArray();

        internal ServerReport(ReportViewer viewer)
        {
            this.viewer = viewer;
        }

        public Uri ReportServerUrl { get; set; }
        public IReportServerCredentials ReportServerCredentials { get; set; }
        public string ReportPath { get; set; }

        /// <summary>
        /// Values are appended to the list on each call, so the same name set twice is shown twice;
        /// the real ServerReport instead sets each named parameter's value.
        /// </summary>
        public void SetParameters(IEnumerable<ReportParameter> values)
        {
            parameters.AddRange(values);
        }

        public RenderingExtension[] ListRenderingExtensions()
        {
            return extensions;
        }

        public void Refresh()
        {
            if (string.IsNullOrEmpty(ReportPath))
            {
                return;
            }

            NetworkCredential user = ReportServerCredentials.NetworkCredentials as NetworkCredential;
            viewer.Report = "Report server: " + ReportServerUrl + "\nUser: " + (user != null ? user.UserName : "") + "\nReport: " + ReportPath + "\n"
                + string.Concat(parameters.Select(p => p.Name + "=" + p.Value + "\n"));
        }
    }

    public class ReportViewer : WebControl
    {
        ServerReport serverReport;

        public ReportViewer()
        {
            LocalReport = new LocalReport();
        }

        public LocalReport LocalReport { get; private set; }

        public ServerReport ServerReport
        {
            get { return serverReport ?? (serverReport = new ServerReport(this)); }
        }

        // The report shown, kept across postbacks as the viewer keeps it.
        internal string Report
        {
            get { return (string)ViewState["Report"]; }
            set { ViewState["Report"] = value; }
        }

        public void Reset()
        {
            serverReport = null;
            Report = null;
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (Report != null)
            {
                string formats = string.Join(", ", ServerReport.ListRenderingExtensions().Where(e => e.Visible).Select(e => e.Name));
                writer.Write("<pre id=\"" + ClientID + "\">" + HttpUtility.HtmlEncode(Report + "Export formats: " + formats) + "</pre>");
            }
        }
    }
}

namespace Microsoft.ReportingServices.Interfaces
{
    public class Extension
    {
        public Extension()
        {
            Visible = true;
        }

        public bool Visible { get; set; }
    }
}
