/*
 * Wraps either a single attachment or a folder heading for display in an attachment list, raising
 * change notifications when the attachment, folder or group flag changes. FolderMargin turns the
 * folder nesting depth into a left indent.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MineDex;

namespace MoneylenderInterface.Escrow.ViewModels
{
    public class AttachmentVM : NotifyPropertyChangedBase
    {
        /// <summary>
        /// Indent per folder level, so a FolderDepth of 2 gives a FolderMargin of 56.
        /// </summary>
        private const int INDENT_SIZE = 28;
        
        private Attachment _Attachment;
        private bool _IsGroup;
        private AttachmentFolder _Folder;
        private int _FolderDepth;
        
        public AttachmentVM()
        {

        }

        public AttachmentVM(Attachment Attachment)
        {
            this.Attachment = Attachment;
        }
        public AttachmentVM(AttachmentFolder Folder)
        {
            this.Folder = Folder;
            this.IsGroup = true;
        }

        public Attachment Attachment
        {
            get => _Attachment;
            set => SetProperty<Attachment>(() => Attachment, ref _Attachment, value);
        }
        
        public bool IsGroup
        {
            get => _IsGroup;
            set => SetProperty<bool>(() => IsGroup, ref _IsGroup, value);
        }

        public AttachmentFolder Folder
        {
            get => _Folder;
            set => SetProperty<AttachmentFolder>(() => Folder, ref _Folder, value);
        }

        public int FolderDepth
        {
            get => _FolderDepth;
            // Stored without raising a change notification, and none is raised for FolderMargin
            // either, so the depth should be set before the item is displayed.
            set => _FolderDepth = value;
        }


        public int FolderMargin => FolderDepth * INDENT_SIZE;
    }
}
