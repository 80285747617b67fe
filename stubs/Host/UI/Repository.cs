// Stand-in for the back-office host's client-side repositories (Brarovo.UI.Common.Repository and
// .Repository.Extentions): a repository caches entities by id; a revision repository keeps the highest
// revision it has seen and merges what its server call returns as changed since then.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Brarovo.BackApi.Core.BackgroundTask;
using Brarovo.Data;
using Brarovo.UI.Common.Repository.Extentions;

namespace Brarovo.UI.Common.Repository
{
    /// <summary>The outcome of saving an entity: saved, failed, or refused because of a conflict.</summary>
    public sealed class SaveDataResult
    {
        public SaveDataResult(bool succeed)
        {
            Succeed = succeed;
        }

        /// <summary>A save refused by the server because the entity was changed meanwhile.</summary>
        public SaveDataResult(string conflictMessage)
        {
            HasConflict = true;
            ConflictMessage = conflictMessage;
        }

        public bool Succeed { get; }

        public bool HasConflict { get; }

        public string ConflictMessage { get; }
    }

    /// <summary>Entities cached by id. The subclass loads, saves and updates them.</summary>
    public abstract class CachedEntityRepository<T> : IUpdatableRepository where T : Entity
    {
        /// <summary>The cached entities by id.</summary>
        public Dictionary<Guid, T> Data { get; } = new Dictionary<Guid, T>();

        public abstract bool Update(bool fullUpdate = false);

        /// <summary>Loads one entity from the server (without caching it); null when it can't.</summary>
        public abstract T Load(Guid entityId);

        public abstract SaveDataResult Save(T entity, IBackgroundTaskContext context);

        /// <summary>
        /// Lets a repository that is an <see cref="IDependentRepository{T}"/> point each entity's references
        /// at the cached instances; when one is not known, its parent repositories are reloaded and the
        /// entity is tried once more.
        /// </summary>
        protected void ResolveReferences<TEntity>(IEnumerable<TEntity> entities)
        {
            if (!(this is IDependentRepository<TEntity> dependent) || entities == null)
                return;
            foreach (var entity in entities)
            {
                try
                {
                    dependent.ResolveReferencesCore(entity);
                }
                catch (ReferenceNotFoundException)
                {
                    dependent.ReloadParentRepositories();
                    dependent.ResolveReferencesCore(entity);
                }
            }
        }
    }

    /// <summary>
    /// A cache that knows the highest revision it holds and asks its server call
    /// (<see cref="LoadDataFromServer"/>) only for what changed after it.
    /// </summary>
    public abstract class CachedEntityRevisionRepository<T> : CachedEntityRepository<T> where T : Entity
    {
        /// <summary>The entity type's int Revision property, which the server raises on every change.</summary>
        private static readonly PropertyInfo RevisionProperty = typeof(T).GetProperty("Revision", typeof(int));

        /// <summary>The highest revision held; -1 while nothing is loaded.</summary>
        public int KnownRevision { get; private set; } = -1;

        /// <summary>The entities changed after knownRevision (all of them for -1); null when the call failed.</summary>
        protected abstract ICollection<T> LoadDataFromServer(int knownRevision);

        /// <summary>Loads and merges what changed since KnownRevision; fullUpdate reloads everything.</summary>
        public override bool Update(bool fullUpdate = false)
        {
            var changed = LoadDataFromServer(fullUpdate ? -1 : KnownRevision);
            if (changed == null)
                return false;
            if (fullUpdate)
            {
                Data.Clear();
                KnownRevision = -1;
            }
            Update(changed);
            return true;
        }

        /// <summary>Merges changed entities: a cached one takes the new values, a new one is added.</summary>
        public void Update(IEnumerable<T> changed)
        {
            foreach (var entity in changed)
            {
                if (Data.TryGetValue(entity.Id, out var cached))
                    UpdateEntity(cached, entity);
                else
                    Data.Add(entity.Id, entity);
                KnownRevision = Math.Max(KnownRevision, (int)RevisionProperty.GetValue(entity));
            }
        }

        /// <summary>Copies source's values into the cached entity; the subclass copies its own properties.</summary>
        protected virtual void UpdateEntity(T entity, T source)
        {
            RevisionProperty.SetValue(entity, RevisionProperty.GetValue(source));
        }
    }
}

namespace Brarovo.UI.Common.Repository.Extentions
{
    using Brarovo.UI.Common.Repository;

    /// <summary>A repository that can refresh itself from the server.</summary>
    public interface IUpdatableRepository
    {
        bool Update(bool fullUpdate);
    }

    /// <summary>A repository whose entities refer to entities of other (parent) repositories.</summary>
    public interface IDependentRepository<in T>
    {
        /// <summary>Reloads the parent repositories, so references unknown so far can be found.</summary>
        void ReloadParentRepositories();

        /// <summary>Points the entity's references at the parents' cached instances.</summary>
        void ResolveReferencesCore(T entity);
    }

    /// <summary>Thrown when a referenced entity is not in its repository.</summary>
    internal sealed class ReferenceNotFoundException : Exception
    {
        public ReferenceNotFoundException(string message) : base(message) { }
    }

    public static class RepositoryExtensions
    {
        /// <summary>The cached instance of the referenced entity; throws ReferenceNotFoundException when it is not cached.</summary>
        public static T GetOrThrowResolveException<T>(this CachedEntityRepository<T> repository, object owner, T reference) where T : Entity
        {
            if (reference != null && repository.Data.TryGetValue(reference.Id, out var cached))
                return cached;
            throw new ReferenceNotFoundException($"{owner} refers to {typeof(T).Name} {reference?.Id}, which is not loaded");
        }

        /// <summary>Updates the repositories in order, stopping at the first that fails.</summary>
        public static bool UpdateSequence(this IEnumerable<IUpdatableRepository> repositories, bool fullUpdate) =>
            repositories.All(repository => repository.Update(fullUpdate));
    }
}
