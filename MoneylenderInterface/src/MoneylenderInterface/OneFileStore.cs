using System;
using System.IO;
using System.Linq;
using MineDex;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface
{
    /// <summary>
    /// A file of records opened on its own, beside the open portfolio: a template file
    /// (*.mlp3template: report templates and templates exported, imported, or shipped with
    /// Moneylender) or another portfolio (*.mlp3) opened with its password. It is a file portfolio;
    /// a template file has the default password, and a name that does not exist yet makes a new
    /// file. The static methods copy one report template (with its columns and filters) or one
    /// template (with its text, images, shapes and chained items) from one store to another.
    /// </summary>
    public class OneFileStore : FilePortfolio, IDisposable
    {
        public OneFileStore()
        {
        }

        public OneFileStore(string fileName)
        {
            if (!Open(fileName) || !OpenActualFileWithPassword(DefaultPassword))
            {
                Close();
                throw new IOException("Unable to open " + fileName);
            }
        }

        /// <summary>
        /// Writes the file out and closes it.
        /// </summary>
        public void RenderNow() => Close();

        public void Dispose() => Close();

        /// <summary>
        /// Copies the report template or template into the target, under a new ID where the target
        /// already holds that ID (a copy within one portfolio), and returns the copy's ID.
        /// </summary>
        public static Guid Copy(IDataConnector source, IDataConnector target, Guid id) => CopyItem(source, target, id, false);

        /// <summary>
        /// The target's template with this ID, copied from the source first when the target lacks it.
        /// </summary>
        public static Guid FindTemplate(IDataConnector source, IDataConnector target, Guid id) => target.Read<Template>(id) != null ? id : Copy(source, target, id);

        public static Guid FindReport(IDataConnector source, IDataConnector target, Guid id) => target.Read<ReportTemplate>(id) != null ? id : Copy(source, target, id);

        /// <summary>
        /// Copies the item into the target under its own ID, in place of the target's item of that ID.
        /// </summary>
        public static Guid CopyOrUpdate(IDataConnector source, IDataConnector target, Guid id) => CopyItem(source, target, id, true);

        private static Guid CopyItem(IDataConnector source, IDataConnector target, Guid id, bool replace)
        {
            var report = source.Read<ReportTemplate>(id);
            if (report != null)
            {
                bool taken = target.Read<ReportTemplate>(id) != null;
                var columns = source.Read<ReportColumn>().Where(c => c.ReportTemplateID == id).ToList();
                var filters = source.Read<ReportFilter>().Where(f => f.ReportTemplateID == id).ToList();
                if (taken && replace)
                {
                    foreach (var old in target.Read<ReportColumn>().Where(c => c.ReportTemplateID == id))
                        target.Delete(old);
                    foreach (var old in target.Read<ReportFilter>().Where(f => f.ReportTemplateID == id))
                        target.Delete(old);
                }
                Guid copyID = taken && !replace ? Guid.NewGuid() : id;
                report.ReportTemplateID = copyID;
                target.Write(report);
                foreach (var column in columns)
                {
                    column.ReportTemplateID = copyID;
                    if (copyID != id)
                        column.ReportColumnID = Guid.NewGuid();
                    target.Write(column);
                }
                foreach (var filter in filters)
                {
                    filter.ReportTemplateID = copyID;
                    if (copyID != id)
                        filter.ReportFilterID = Guid.NewGuid();
                    target.Write(filter);
                }
                return copyID;
            }

            var template = source.Read<Template>(id);
            if (template == null)
                return Guid.Empty;
            bool used = target.Read<Template>(id) != null;
            var texts = source.Read<TemplateText>().Where(t => t.TemplateID == id).ToList();
            var images = source.Read<TemplateImage>().Where(t => t.TemplateID == id).ToList();
            var shapes = source.Read<TemplateShape>().Where(t => t.TemplateID == id).ToList();
            var chains = source.Read<TemplateChain>().Where(t => t.TemplateID == id).ToList();
            var sourceFiles = source as IPortfolioAccess;
            var targetFiles = target as IPortfolioAccess;
            if (used && replace)
            {
                foreach (var old in target.Read<TemplateText>().Where(t => t.TemplateID == id))
                {
                    targetFiles?.clearBinary(old.TemplateTextID, RecordID.TemplateText, nameof(TemplateText.Data));
                    target.Delete(old);
                }
                foreach (var old in target.Read<TemplateImage>().Where(t => t.TemplateID == id))
                {
                    targetFiles?.clearBinary(old.TemplateImageID, RecordID.TemplateImage, nameof(TemplateImage.Image));
                    target.Delete(old);
                }
                foreach (var old in target.Read<TemplateShape>().Where(t => t.TemplateID == id))
                    target.Delete(old);
                foreach (var old in target.Read<TemplateChain>().Where(t => t.TemplateID == id))
                    target.Delete(old);
            }
            Guid newID = used && !replace ? Guid.NewGuid() : id;
            bool renew = newID != id;
            template.TemplateID = newID;
            target.Write(template);
            foreach (var text in texts)
            {
                byte[] longText = sourceFiles?.readBinary(text.TemplateTextID, RecordID.TemplateText, nameof(TemplateText.Data));
                text.TemplateID = newID;
                if (renew)
                    text.TemplateTextID = Guid.NewGuid();
                target.Write(text);
                if (longText != null)
                    targetFiles?.saveBinary(text.TemplateTextID, RecordID.TemplateText, nameof(TemplateText.Data), longText);
            }
            foreach (var image in images)
            {
                byte[] picture = sourceFiles?.readBinary(image.TemplateImageID, RecordID.TemplateImage, nameof(TemplateImage.Image));
                image.TemplateID = newID;
                if (renew)
                    image.TemplateImageID = Guid.NewGuid();
                target.Write(image);
                if (picture != null)
                    targetFiles?.saveBinary(image.TemplateImageID, RecordID.TemplateImage, nameof(TemplateImage.Image), picture);
            }
            foreach (var shape in shapes)
            {
                shape.TemplateID = newID;
                if (renew)
                    shape.TemplateShapeID = Guid.NewGuid();
                target.Write(shape);
            }
            foreach (var chain in chains)
            {
                chain.TemplateID = newID;
                if (renew)
                    chain.ChainID = Guid.NewGuid();
                target.Write(chain);
            }
            return newID;
        }
    }
}
