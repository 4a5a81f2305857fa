using Microsoft.Reporting.WebForms;
using System.Net;

/// <summary>
/// The report server's credentials, made from the user name, password and domain in appSettings.
/// </summary>
public class CustomReportCredentials : IReportServerCredentials
{
    private string _userName;
    private string _password;
    private string _domain;

    public CustomReportCredentials(string userName, string password, string domain)
    {
        _userName = userName;
        _password = password;
        _domain = domain;
    }

    public ICredentials NetworkCredentials
    {
        get { return new NetworkCredential(_userName, _password, _domain); }
    }
}
