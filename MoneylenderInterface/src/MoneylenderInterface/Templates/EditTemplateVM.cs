using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// The items of one template (its text boxes, shapes and images, by page and position): add,
    /// edit in the text, shape or image editor, and delete. An item is stored when its editor
    /// closes with OK.
    /// </summary>
    public class EditTemplateVM : ViewModelBase
    {
        private readonly IPortfolioAccess portfolio;
        private List<TemplateItem> items;
        private TemplateItem selectedItem;
        private RelayCommand doSomething;

        public EditTemplateVM(IPortfolioAccess portfolio, Template template)
        {
            this.portfolio = portfolio;
            Template = template;
            Reload();
        }

        public Template Template { get; }

        public List<TemplateItem> Items
        {
            get => items;
            set => SetProperty(() => Items, ref items, value);
        }

        public TemplateItem SelectedItem
        {
            get => selectedItem;
            set => SetProperty(() => SelectedItem, ref selectedItem, value);
        }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(parameter =>
        {
            switch ((string)parameter)
            {
                case "AddText": Edit(new TemplateText { TemplateTextID = Guid.NewGuid() }); break;
                case "AddShape": Edit(new TemplateShape { TemplateShapeID = Guid.NewGuid(), BorderColor = System.Drawing.Color.Black.ToArgb(), BorderThickness = 1 }); break;
                case "AddImage": Edit(new TemplateImage { TemplateImageID = Guid.NewGuid() }); break;
                case "Edit": if (SelectedItem != null) Edit(SelectedItem); break;
                case "Delete": if (SelectedItem != null) Delete(SelectedItem); break;
            }
        }));

        private void Reload()
        {
            Guid id = Template.TemplateID;
            var texts = portfolio.Matches<TemplateText>(t => t.TemplateID == id);
            foreach (var text in texts)
                text.UpdateCorresponingChain(portfolio);
            var images = portfolio.Matches<TemplateImage>(t => t.TemplateID == id);
            foreach (var image in images)
                image.ReadImageFromFile(portfolio);
            Items = texts.Cast<TemplateItem>().Concat(portfolio.Matches<TemplateShape>(t => t.TemplateID == id)).Concat(images)
                .OrderBy(i => i.PageNumber).ThenBy(i => i.Top).ThenBy(i => i.Left).ToList();
        }

        /// <summary>
        /// Opens the item's editor; a new item starts one inch in from the top left, two inches
        /// wide and one high (96 a inch).
        /// </summary>
        private void Edit(TemplateItem item)
        {
            if (item.TemplateID == Guid.Empty)
            {
                item.TemplateID = Template.TemplateID;
                item.Left = item.Top = 96;
                item.Width = 192;
                item.Height = 96;
            }
            Window editor;
            if (item is TemplateText text)
                editor = new EditText { DataContext = new EditTextVM { Text = text, IsMetric = Template.PaperMetric }, TemplateType = Template.TemplateType };
            else if (item is TemplateShape shape)
                editor = new EditShape { DataContext = new EditShapeVM { Shape = shape, IsMetric = Template.PaperMetric } };
            else
                editor = new EditImage { DataContext = new EditImageVM { Image = (TemplateImage)item, IsMetric = Template.PaperMetric } };
            editor.Owner = Application.Current.MainWindow;
            if (editor.ShowDialog() == true)
                Save(item);
            Reload();
        }

        /// <summary>
        /// Stores the item; an image's picture and a text longer than its field are kept as the
        /// record's binary data.
        /// </summary>
        public void Save(TemplateItem item)
        {
            portfolio.Write(item);
            if (item is TemplateImage image)
                portfolio.saveBinary(image.TemplateImageID, RecordID.TemplateImage, nameof(TemplateImage.Image), image.Image);
            else if (item is TemplateText text)
                portfolio.saveBinary(text.TemplateTextID, RecordID.TemplateText, nameof(TemplateText.Data), (text.Data ?? "").Length > 4000 ? Encoding.UTF8.GetBytes(text.Data) : null);
        }

        private void Delete(TemplateItem item)
        {
            if (item is TemplateImage image)
                portfolio.clearBinary(image.TemplateImageID, RecordID.TemplateImage, nameof(TemplateImage.Image));
            if (item is TemplateText text)
                portfolio.clearBinary(text.TemplateTextID, RecordID.TemplateText, nameof(TemplateText.Data));
            portfolio.Delete(item);
            SelectedItem = null;
            Reload();
        }
    }
}
