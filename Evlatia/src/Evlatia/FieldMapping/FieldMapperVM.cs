/*
 * A view model that pairs fields: choosing a source and then a target adds a FieldMap and takes
 * the target out of TargetFields, and choosing an existing map undoes it. SelectedSource is not
 * cleared after a pairing, so one source can be paired with several targets in a row. Each
 * completed map or unmap raises Mapped.
 */
using System;
using System.Collections.ObjectModel;

namespace Evlatia.FieldMapping
{
    public class FieldMapperVM : ViewModelBase
    {
        /// <summary>
        /// Raised after Map adds a pair and after UnMap removes one, but not when either returns
        /// early.
        /// </summary>
        public event EventHandler Mapped;

        public FieldMapperVM()
        {
        }

        ObservableCollection<object> _sourceFields = new ObservableCollection<object>();
        public ObservableCollection<object> SourceFields
        {
            get { return _sourceFields; }
            set
            {
                _sourceFields = value;
            }
        }
        object _selectedSource;
        public object SelectedSource
        {
            get { return _selectedSource; }
            set
            {
                this.SetProperty(() => SelectedSource, ref _selectedSource, value);
                // Map runs on every assignment, including null, and returns early until both
                // selections are set.
                Map();
            }
        }

        ObservableCollection<object> _targetFields = new ObservableCollection<object>();
        public ObservableCollection<object> TargetFields
        {
            get { return _targetFields; }
            set
            {
                _targetFields = value;
            }
        }
        object _selectedTarget;
        public object SelectedTarget
        {
            get { return _selectedTarget; }
            set
            {
                this.SetProperty(() => SelectedTarget, ref _selectedTarget, value);
                Map();
            }
        }

        ObservableCollection<FieldMap> _mappedFields = new ObservableCollection<FieldMap>();
        public ObservableCollection<FieldMap> MappedFields
        {
            get { return _mappedFields; }
            set
            {
                _mappedFields = value;
            }
        }

        FieldMap _selectedMap;
        public FieldMap SelectedMap
        {
            get { return _selectedMap; }
            set
            {
                this.SetProperty(() => SelectedMap, ref _selectedMap, value);
                UnMap();
            }
        }

        void Map()
        {
            lock (this)
            {
                if (SelectedSource == null || SelectedTarget == null)
                    return;

                FieldMap fieldMap = new FieldMap();
                fieldMap.SourceField = SelectedSource;
                fieldMap.TargetField = SelectedTarget;
                MappedFields.Add(fieldMap);

                TargetFields.Remove(SelectedTarget);
                // This calls the SelectedTarget setter, which re-enters Map on the same thread
                // (lock is reentrant); the null check there stops a second pair and a second
                // Mapped event.
                SelectedTarget = null;
            }

            if (Mapped != null)
                Mapped(this, EventArgs.Empty);
        }

        void UnMap()
        {
            // Clearing the selection with null therefore unmaps nothing.
            if (SelectedMap == null)
                return;

            // The target goes back into TargetFields so it can be paired again.
            TargetFields.Add(SelectedMap.TargetField);
            MappedFields.Remove(SelectedMap);

            Mapped?.Invoke(this, EventArgs.Empty);
        }
    }
}
