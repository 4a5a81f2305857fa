/*
 * The connection string comes from the site's own web.config, so the rows land in the database the
 * site reads. Any earlier test rows are deleted before the inserts, and Dispose deletes them again
 * before closing the single connection.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using MySqlConnector;

// The tests' own rows, ids 9000 to 9099, laid anew for the test class and taken away after it. Streams
// 9023 and 9025 are central streams; each stream has one semester of its own.
public class Rows : IDisposable
{
    readonly MySqlConnection con;

    public Rows()
    {
        // From the test output folder (tests/bin/Debug/<framework>/), four levels up is the
        // repository root.
        string config = Path.Combine(AppContext.BaseDirectory, "../../../../src/web.config");
        con = new MySqlConnection(XDocument.Load(config).Descendants("add")
            .First(a => (string)a.Attribute("name") == "WelbeNiaConnectionString").Attribute("connectionString").Value);
        con.Open();
        // Deleting first clears rows left behind by a run that stopped before Dispose, so the
        // inserts do not collide with them.
        Delete();
        Insert("AcademicYear", 9001, "9001-02");
        Insert("University", 9001, "Test University A");
        Insert("University", 9002, "Test University B");
        Insert("Department", 9011, "Test Department A", 9001);
        Insert("Department", 9012, "Test Department B", 9002);
        // Stream values are id, name, department and a central-stream flag.
        Insert("Stream", 9021, "TS1", 9011, false);
        Insert("Stream", 9022, "TS2", 9011, false);
        Insert("Stream", 9023, "TC1", 9011, true);
        Insert("Stream", 9024, "TS3", 9012, false);
        Insert("Stream", 9025, "TC2", 9012, true);
        Insert("Semester", 9031, "TSem1", 9021);
        Insert("Semester", 9032, "TSem2", 9022);
        Insert("Semester", 9033, "TSem3", 9023);
        Insert("Semester", 9034, "TSem4", 9024);
        Insert("Semester", 9035, "TSem5", 9025);
    }

    public void Dispose()
    {
        Delete();
        con.Dispose();
    }

    void Delete()
    {
        // Children go before their parents. Semesters are deleted by their stream id, so the ones
        // under the test streams go too.
        foreach (var (table, key) in new[] { ("Semester", "StreamID"), ("Stream", "StreamID"), ("Department", "DepartmentId"), ("University", "UniversityId"), ("AcademicYear", "AcademicYear") })
            Exec($"DELETE FROM {table} WHERE {key} BETWEEN @p0 AND @p1", 9000, 9099);
    }

    void Insert(string table, params object[] values) =>
        Exec($"INSERT INTO {table} VALUES ({string.Join(", ", values.Select((_, i) => "@p" + i))})", values);

    void Exec(string sql, params object[] values)
    {
        using var cmd = new MySqlCommand(sql, con);
        for (int i = 0; i < values.Length; i++)
            cmd.Parameters.AddWithValue("@p" + i, values[i]);
        cmd.ExecuteNonQuery();
    }
}
