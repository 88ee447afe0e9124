using System.IO;
using System.IO.Compression;
using Xunit;

namespace Moneylender.Tests.FendaFen
{
    public class AttachmentOpsTests
    {
        [Fact]
        public void ReadsTheDocumentPartOfADocx()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".docx");
            using (var archive = ZipFile.Open(path, ZipArchiveMode.Create))
            using (var writer = new StreamWriter(archive.CreateEntry("word/document.xml").Open()))
                writer.Write("<w:document xmlns:w=\"urn:w\"><w:body><w:p><w:r><w:t>Note</w:t></w:r></w:p></w:body></w:document>");
            try
            {
                new AttachmentOps().Process(path);
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
