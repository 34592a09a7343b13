/*
 * Defines an abstract row of cells in the item model. Subclasses decide how cells are added,
 * indexed, committed and enumerated. The base class keeps the cell list, raises a check-changed
 * event, and clears the list when the row is disposed or finalized.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Model.Data
{
    public abstract class Row : AbstractItemModel, IEnumerable<Cell>, IEnumerable, IDisposable
    {
        public delegate void RowCheckChangedDelegate(Row node);
        public event RowCheckChangedDelegate RowCheckChanged;
        protected bool isDirty_;
        protected List<Cell> cells_ = new List<Cell>();

        public Row() : base(null, Meaning.Undefined, ModelType.Row, DataType.Undefined)
        {
        }

        ~Row()
        {
            Dispose();
        }

        public abstract void AddCell(Cell cell);
        public abstract Cell ItemAt(int index);
        public abstract void Commit();

        public IEnumerator<Cell> GetEnumerator()
        {
            // Both enumerators defer to GetCustomEnumerator, so subclasses alone decide iteration
            // order.
            return GetCustomEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetCustomEnumerator();
        }

        protected void OnRowCheckChanged(Row row)
        {
            // When no handler is subscribed, raising is skipped.
            if (RowCheckChanged != null)
            {
                RowCheckChanged(row);
            }
        }

        public void Dispose()
        {
            cells_.Clear();
            // After an explicit Dispose, the finalizer does not run again.
            GC.SuppressFinalize(this);
        }

        protected abstract IEnumerator<Cell> GetCustomEnumerator();
    }
}
