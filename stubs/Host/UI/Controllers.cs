// Stand-in for the back-office host's screen controllers (Brarovo.UI.Common.Controllers): the edit controller
// (validates an edit record through its errors and saves it), the list controllers that keep list records in
// step with a repository's cached entities, and the list-record contracts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brarovo.Data;
using Brarovo.Framework.Common;
using Brarovo.UI.BrdCustomers;
using Brarovo.UI.Common.EditRecords;
using Brarovo.UI.Common.Helpers;
using Brarovo.UI.Common.Repository;
using Brarovo.UI.Validation;

namespace Brarovo.UI.Common.Controllers
{
    /// <summary>A list row that stands for a cached entity: its id and the entity revision it shows.</summary>
    public interface ICachedEntityListRecord
    {
        Guid Id { get; set; }

        int Revision { get; set; }
    }

    /// <summary>
    /// Edits one entity through an edit record: <see cref="ValidateRecord"/> checks the record's errors (and shows
    /// the worst), <see cref="Save"/> validates the record and has the subclass save its values through the
    /// repository (<see cref="SaveData"/>), <see cref="CheckForClose"/> asks before unsaved changes are dropped.
    /// </summary>
    public abstract class CachedEntityEditController<TEntity, TRecord>
        where TEntity : Entity
        where TRecord : EditRecord
    {
        /// <summary>Saves the record's values through the repository.</summary>
        protected abstract SaveDataResult SaveData(TRecord record);

        /// <summary>Validates the record and, when it has no error, saves it (<see cref="SaveData"/>).</summary>
        public SaveDataResult Save(TRecord record) => ValidateRecord(record) ? SaveData(record) : new SaveDataResult(false);

        /// <summary>True when the record has no error; otherwise its most severe error is shown.</summary>
        protected bool ValidateRecord(TRecord record) => record.ValidateDataWithProcessing();

        /// <summary>Whether the record's screen may close: yes when nothing changed or the user drops the changes.</summary>
        public virtual bool CheckForClose(TRecord record) =>
            !record.IsChanged || GuiUtil.ContinueWithUnsavedData(MainFormInstance.MainForm) == DialogResult.Yes;
    }

    /// <summary>
    /// Keeps a list of records in step with the entities (<see cref="UpdateDataList"/>): a new entity gets a new
    /// record, a changed one (<see cref="ShouldUpdateRecord"/>: another revision) is refreshed
    /// (<see cref="UpdateRecord"/>), a record whose entity is gone is removed.
    /// </summary>
    public abstract class CachedEntityListController<TEntity, TRecord>
        where TEntity : Entity
        where TRecord : class, ICachedEntityListRecord, new()
    {
        protected abstract IReadOnlyCollection<TEntity> GetAllEntities();

        protected abstract TEntity TryGetEntityById(Guid id);

        protected abstract void UpdateRecord(TRecord updatedListRecord, TEntity entity);

        /// <summary>Whether the record no longer shows the entity's revision.</summary>
        protected virtual bool ShouldUpdateRecord(TRecord record, TEntity entity) => record.Revision != EntityRevision.Of(entity);

        public void UpdateDataList(IList<TRecord> records)
        {
            foreach (var record in records.Where(r => TryGetEntityById(r.Id) == null).ToList())
                records.Remove(record);
            var byId = records.ToDictionary(r => r.Id);
            foreach (var entity in GetAllEntities())
            {
                if (byId.TryGetValue(entity.Id, out var record))
                {
                    if (ShouldUpdateRecord(record, entity))
                        UpdateRecord(record, entity);
                }
                else
                {
                    record = new TRecord();
                    UpdateRecord(record, entity);
                    records.Add(record);
                }
            }
        }
    }

    /// <summary>
    /// The controller of a host list tab (<see cref="Controls.BrarovoGrid.BrdControl"/>) over a repository: it
    /// updates the repository, fills the tab's records from its entities (<see cref="UpdateRecord"/>) and saves a
    /// deleted or restored entity back.
    /// </summary>
    public abstract class CachedEntityRepositoryController<TEntity, TRecord> : IBrdController
        where TEntity : Entity
        where TRecord : BrdListRecord, new()
    {
        private readonly CachedEntityRepository<TEntity> repository;

        protected CachedEntityRepositoryController(CachedEntityRepository<TEntity> repository)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        protected abstract void UpdateRecord(TRecord updatedListRecord, TEntity entity);

        public void LoadRecords(IList records)
        {
            repository.Update(false);
            var byId = records.OfType<TRecord>().ToDictionary(r => r.Id);
            foreach (var entity in repository.Data.Values)
            {
                if (byId.TryGetValue(entity.Id, out var record))
                {
                    if (record.Revision != EntityRevision.Of(entity))
                        UpdateRecord(record, entity);
                    byId.Remove(entity.Id);
                }
                else
                {
                    record = new TRecord();
                    UpdateRecord(record, entity);
                    records.Add(record);
                }
            }
            foreach (var gone in byId.Values)
                records.Remove(gone);
        }

        public bool DeleteOrRestore(BrdListRecord record)
        {
            if (!repository.Data.TryGetValue(record.Id, out var entity))
                return false;
            entity.Deleted = !entity.Deleted;
            var result = repository.Save(entity, null);
            if (!result.Succeed)
                entity.Deleted = !entity.Deleted;
            return result.Succeed;
        }
    }

    /// <summary>Reads an entity's int Revision property (0 for a type without one).</summary>
    internal static class EntityRevision
    {
        public static int Of(object entity)
        {
            var property = entity?.GetType().GetProperty("Revision", BindingFlags.Public | BindingFlags.Instance);
            return property != null && property.PropertyType == typeof(int) ? (int)property.GetValue(entity) : 0;
        }
    }
}

namespace Brarovo.Delivery.Orders
{
    using System.Collections.Generic;

    /// <summary>A list record that also shows entities its entity refers to: their ids and revisions.</summary>
    public interface ICachedEntityWithDependentsListRecord
    {
        IDictionary<Guid, int> Dependents { get; set; }
    }
}
