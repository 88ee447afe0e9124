/*
 * Abstract view model for a step-by-step wizard: derived classes implement doBack, doNext and
 * doFinish, swap the displayed page through CurrentContent, and set the CanBack, CanNext,
 * CanFinish and CanCancel flags, which pages can also set from code-behind. Every setter goes
 * through the base SetField, so each change is announced by property name.
 */
using System.Windows.Controls;
using FendaFen;

namespace MoneylenderInterface
{
    public abstract class LenderWizardBase : BaseViewModel
    {
        private object iCurrentContent;
        private bool iCanBack;
        private bool iCanNext;
        private bool iCanFinish;
        /// <summary>
        /// Cancel starts enabled, while the other flags start false until a derived wizard turns
        /// them on.
        /// </summary>
        private bool iCanCancel = true;
        private DelegateCommand iDoBack;
        private DelegateCommand iDoNext;
        private DelegateCommand iDoFinish;

        public abstract void doBack();
        public abstract void doNext();
        public abstract void doFinish();

        public object CurrentContent { get { return iCurrentContent; } set { SetField(() => CurrentContent, ref iCurrentContent, value); } }
        public bool CanBack { get { return iCanBack; } set { SetField(() => CanBack, ref iCanBack, value); } }
        public bool CanNext { get { return iCanNext; } set { SetField(() => CanNext, ref iCanNext, value); } }
        public bool CanFinish { get { return iCanFinish; } set { SetField(() => CanFinish, ref iCanFinish, value); } }
        public bool CanCancel { get { return iCanCancel; } set { SetField(() => CanCancel, ref iCanCancel, value); } }
        /// <summary>
        /// Each command is created on first read and then cached, and it wraps only the action, so
        /// the Can flags are not tied to it.
        /// </summary>
        public DelegateCommand DoBack { get { return iDoBack ?? (iDoBack = new DelegateCommand(doBack)); } }
        public DelegateCommand DoNext { get { return iDoNext ?? (iDoNext = new DelegateCommand(doNext)); } }
        public DelegateCommand DoFinish { get { return iDoFinish ?? (iDoFinish = new DelegateCommand(doFinish)); } }

        private bool iHasCounty;
        public bool HasCounty { get { return iHasCounty; } set { SetField(() => HasCounty, ref iHasCounty, value); } }

    }
}
