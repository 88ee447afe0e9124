/*
 * Opens the file at the given path as a zip archive and reads its word/document.xml entry twice:
 * once as text to the end, then node by node as XML.
 */
using System.IO;
using System.IO.Compression;
using System.Xml;

public class AttachmentOps {
    public void Process(string word) {
        using (var archive = ZipFile.Open(word, ZipArchiveMode.Read)) {
            var entry = archive.GetEntry("word/document.xml");
            var txt = entry.Open();

            using (StreamReader reader = new StreamReader(txt)) {
                reader.ReadToEnd();
                txt.Close();
            }

            // Reopened because the first stream was closed.
            txt = entry.Open();

            using (XmlReader xmlReader = XmlReader.Create(txt)) {
                while (xmlReader.Read()) {
                    var name = xmlReader.Name;
                    var type = xmlReader.NodeType;
                    var attributes =  xmlReader.AttributeCount;
                }
            }
        }
    }
}
