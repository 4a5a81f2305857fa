/*
 * Rows is made once for the whole class, before the first test, and disposed after the last, so
 * every test sees the same known ids. Each test reaches its state through Browser posts, and then
 * checks list options and selections or the text the report viewer writes into the page.
 */
using System.Linq;
using System.Threading.Tasks;
using Xunit;

// Each test signs in afresh and drives the report page at http://127.0.0.1:8080/ as a person would.
public class ClassListReportTests : IClassFixture<Rows>
{
    // The first line of a shown report.
    const string ReportShown = "Report server:";

    /// <summary>
    /// Passes when every given value is among the list's options; order and any extra options are
    /// ignored.
    /// </summary>
    static void Has(Browser page, string list, params string[] values) =>
        Assert.Superset(values.ToHashSet(), page.Options(list).ToHashSet());

    static void ShowsMessageAndNoReport(Browser page, string message)
    {
        // The page reports a validation failure by calling MsgAlert in a script, so the call text
        // itself is searched for.
        Assert.Contains("MsgAlert('','" + message + "','error')", page.Html);
        Assert.DoesNotContain(ReportShown, page.Html);
    }

    // Under CS, university Test University A, central stream TC1 and its semester chosen.
    static async Task<Browser> CentralStreamChosen()
    {
        var page = await Browser.SignIn();
        // The report type goes first: changing it binds the lists afresh and resets the university
        // to 0, as the type-change test shows.
        await page.Post("ddlReportType", ("ddlReportType", "CS"));
        await page.Post("ddlUniversity", ("ddlUniversity", "9001"));
        await page.Post("ddlCentralStream", ("ddlCentralStream", "9023"));
        return page;
    }

    // Under CL, university Test University A with all its streams, semester TSem1, cancelled admissions in.
    static async Task<Browser> ClassListSubmitted()
    {
        var page = await Browser.SignIn();
        await page.Post("ddlUniversity", ("ddlUniversity", "9001"));
        // The semester and the cancelled-admissions box go along with the button press, so no
        // postback is made for them.
        await page.Post("btnSubmit", ("ddlSemester", "9031"), ("Chkcancled", "on"));
        return page;
    }

    [Fact]
    public async Task ReportPageWithoutSessionGoesToSignInAndBack()
    {
        var page = new Browser();
        await page.Get("Default.aspx");
        // Url follows the redirect, so this shows that a page request without a session lands on
        // the sign-in page.
        Assert.Equal("/SYVINORLogin.aspx", page.Url.AbsolutePath);

        await page.Post("btnLogin", ("txtEmpCode", "E1"));
        Assert.Equal("/Default.aspx", page.Url.AbsolutePath);
        Has(page, "ddlUniversity", "9001");
    }

    [Fact]
    public async Task FirstLoadFillsEveryListFromTheProcedure()
    {
        var page = await Browser.SignIn();
        Assert.Equal("0", page.Options("ddlUniversity")[0]);
        Has(page, "ddlUniversity", "9001", "9002");
        // No academic year is marked as selected, so the first one counts as chosen.
        Assert.Equal(page.Options("ddlAcademicYear")[0], page.Selected("ddlAcademicYear"));
        Has(page, "ddlAcademicYear", "9001");
        Has(page, "ddlDepartment", "0", "9011", "9012");
        Has(page, "ddlStream", "0", "9021", "9022", "9024");
        // 9023 is a central stream, so it appears only in the central stream list and never among
        // the ordinary streams.
        Assert.DoesNotContain("9023", page.Options("ddlStream"));
        Assert.Equal("0", page.Selected("ddlSemester"));
        Has(page, "ddlSemester", "9031", "9032", "9034");
        // Under the default type CL the central stream list shows no options.
        Assert.Empty(page.Options("ddlCentralStream"));
    }

    [Fact]
    public async Task UniversityChangeRefillsTheListsBelowIt()
    {
        var page = await Browser.SignIn();
        await page.Post("ddlUniversity", ("ddlUniversity", "9001"));
        // University 9001 has only department 9011; its ordinary streams are 9021 and 9022 (9023
        // is central), and their semesters are 9031 and 9032.
        Assert.Equal(new[] { "0", "9011" }, page.Options("ddlDepartment"));
        Assert.Equal(new[] { "0", "9021", "9022" }, page.Options("ddlStream"));
        Assert.Equal(new[] { "0", "9031", "9032" }, page.Options("ddlSemester"));
    }

    [Theory]
    [InlineData("CL", "ddlStream", "9024")]
    [InlineData("CS", "ddlCentralStream", "9025")]
    public async Task DepartmentChangeRefillsTheStreamsOfTheReportType(string type, string list, string stream)
    {
        var page = await Browser.SignIn();
        await page.Post("ddlReportType", ("ddlReportType", type));
        await page.Post("ddlDepartment", ("ddlDepartment", "9012"));
        // Department 9012 has 9024 as its ordinary stream and 9025 as its central one, and each
        // report type offers only its own kind.
        Assert.Equal(new[] { "0", stream }, page.Options(list));
    }

    [Theory]
    [InlineData("CL", "ddlStream", "9021", "9031")]
    [InlineData("CS", "ddlCentralStream", "9023", "9033")]
    public async Task StreamChangeRefillsItsSemesters(string type, string list, string stream, string semester)
    {
        var page = await Browser.SignIn();
        await page.Post("ddlReportType", ("ddlReportType", type));
        await page.Post(list, (list, stream));
        // Each stream in Rows has exactly one semester, so each list holds the placeholder plus
        // that one semester.
        Assert.Equal(new[] { "0", semester }, page.Options("ddlSemester"));
    }

    [Fact]
    public async Task ReportTypeChangeShowsItsStreamListBindsAfreshAndClearsTheReport()
    {
        var page = await ClassListSubmitted();
        await page.Post("ddlReportType", ("ddlReportType", "CS"));
        Assert.Empty(page.Options("ddlStream"));
        Assert.Equal("0", page.Selected("ddlUniversity"));
        Has(page, "ddlCentralStream", "0", "9023", "9025");
        Assert.DoesNotContain(ReportShown, page.Html);
    }

    [Fact]
    public async Task SubmitClassListAsksForTheReportWithEveryStream()
    {
        var page = await ClassListSubmitted();
        string year = page.Selected("ddlAcademicYear");
        Assert.Contains("Report server: http://localhost/ReportServer\nUser: reports\nReport: /WelbeNia/ReportViewAdmission\n"
            + "StreamID=0,9021,9022\nSemesterID=9031\nAcademicYear=" + year + "\nIsCancel=1\n", page.Html);
    }

    [Fact]
    public async Task SubmitSubjectwiseListAsksForTheReportWithTheUniversityText()
    {
        var page = await CentralStreamChosen();
        await page.Post("btnSubmit", ("ddlSemester", "9033"));
        string year = page.Selected("ddlAcademicYear");
        // The University parameter carries the list's text, not its id 9001.
        Assert.Contains("Report: /WelbeNia/SubjectwiseAssignStudentList\n"
            + "AcademicYear=" + year + "\nCentralStreamID=9023\nSemesterID=9033\nUniversity=Test University A\n", page.Html);
    }

    [Fact]
    public async Task SubmitWithoutSemesterShowsItsMessageAndNoReport()
    {
        var page = await Browser.SignIn();
        // Nothing has been chosen, so the semester is still on its placeholder 0.
        await page.Post("btnSubmit");
        ShowsMessageAndNoReport(page, "Select Semester");
    }

    [Fact]
    public async Task SubmitSubjectwiseListRejectsTheCentralStreamPlaceholder()
    {
        var page = await CentralStreamChosen();
        // The semester is sent along with the department change, so the submit's complaint is
        // about the central stream, which the change leaves on its placeholder.
        await page.Post("ddlDepartment", ("ddlSemester", "9033"), ("ddlDepartment", "9011"));
        await page.Post("btnSubmit");
        ShowsMessageAndNoReport(page, "Select Central Stream");
    }

    [Fact]
    public async Task ClearPutsTheListsBackAndEmptiesTheReport()
    {
        var page = await ClassListSubmitted();
        await page.Post("btnClear");
        foreach (string list in new[] { "ddlAcademicYear", "ddlUniversity", "ddlDepartment", "ddlStream", "ddlSemester" })
            Assert.Equal(page.Options(list)[0], page.Selected(list));
        // After Clear, the lists hold the rows of both universities again.
        Has(page, "ddlDepartment", "9011", "9012");
        Has(page, "ddlStream", "9021", "9024");
        Assert.DoesNotContain("checked=\"checked\"", page.Html);
        Assert.DoesNotContain(ReportShown, page.Html);
    }

    [Fact]
    public async Task UnwantedExportFormatsAreNotOffered()
    {
        var page = await ClassListSubmitted();
        // In the stub every format starts visible, so the page must have hidden XML, NULL, CSV,
        // RGDI, HTML4.0 and MHTML.
        Assert.Contains("Export formats: ATOM, PDF, HTML5, EXCEL, EXCELOPENXML, IMAGE, WORD, WORDOPENXML</pre>", page.Html);
    }
}
