// Creates the database "clinica" through the SQL Server stand-in and loads db/*.sql and examples/sample-data.sql.
// Run by examples/run.sh with Mono's C# shell.
using System.Data.SqlClient;
using System.IO;
using System.Text.RegularExpressions;

string server = "Data Source=127.0.0.1," + System.Environment.GetEnvironmentVariable("TDS_PORT") + ";User ID=sa;Password=stand-in;Pooling=false;Initial Catalog=";
using (var master = new SqlConnection(server + "master")) { master.Open(); new SqlCommand("CREATE DATABASE clinica", master).ExecuteNonQuery(); }
using (var db = new SqlConnection(server + "clinica"))
{
    db.Open();
    foreach (string file in Directory.GetFiles("db", "*.sql").OrderBy(f => f).Concat(new[] { "examples/sample-data.sql" }))
        foreach (string batch in Regex.Split(File.ReadAllText(file), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            if (batch.Trim().Length > 0) new SqlCommand(batch, db).ExecuteNonQuery();
}
