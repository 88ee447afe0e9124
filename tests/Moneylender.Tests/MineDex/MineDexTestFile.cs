using System;
using System.IO;
using MineDex;

namespace Moneylender.Tests.MineDex
{
    /// <summary>
    /// A record type as 005 declares them, and a data file in a temp folder.
    /// </summary>
    public class Payment
    {
        [Field(FieldTypes.PrimaryKey)]
        public Guid PaymentID { get; set; }

        [Field(FieldTypes.ForeignKey, IndexType = IndexTypes.Duplicates)]
        public Guid LoanID { get; set; }

        [Field(FieldTypes.Integer, IndexType = IndexTypes.Sortable)]
        public int Number { get; set; }

        [Field(FieldTypes.String, Length = 40)]
        public string Memo { get; set; }

        [Field(FieldTypes.Currency)]
        public double Amount { get; set; }
    }

    public sealed class MineDexTestFile : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "minedex-" + Guid.NewGuid().ToString("N"));

        public MineDexTestFile() { Directory.CreateDirectory(Folder); }

        public string PathOf(string name) => Path.Combine(Folder, name);

        public DatabaseConfig Config(string name = "data.mlp3") => new DatabaseConfig { FilePath = PathOf(name), AppDescriptor = "MLTS", AppVersion = 3 };

        /// <summary>
        /// A new current-format file with user slot 0 holding the password, opened.
        /// </summary>
        public NyxDataFile Create(string password, string name = "data.mlp3")
        {
            var file = (NyxDataFile)DBFile.AbstractFromFile(Config(name));
            file.DeclareLatest(0, Guid.NewGuid(), password);
            file.SetupNewFile();
            file.Open();
            return file;
        }

        public DBFile Open(string password, string name = "data.mlp3")
        {
            var file = DBFile.AbstractFromFile(Config(name));
            if (!file.TryPassword(password)) { file.Close(); return null; }
            file.Open();
            return file;
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch { }
        }
    }
}
