// Stand-in for the back-office host's reference-entity cache (Brarovo.Framework.Data.EntityManager):
// the entities the back-office server sent (products, payment types, settings…), by id and by type.
// The server stand-in puts them in with Register; listeners hear of every registered entity of their type.
// Also the entity-sequence extension WhereNotDeleted.
using System;
using System.Collections.Generic;
using System.Linq;
using Brarovo.Data;

namespace Brarovo.Framework.Data
{
    /// <summary>What happened to an entity a listener is told about.</summary>
    public enum EntityEventType
    {
        Added,
        Updated,
    }

    public sealed class EntityManager
    {
        private readonly List<object> entities = new List<object>();
        private readonly Dictionary<Guid, object> byId = new Dictionary<Guid, object>();
        private readonly List<KeyValuePair<Type, Action<object, EntityEventType>>> listeners = new List<KeyValuePair<Type, Action<object, EntityEventType>>>();

        public static EntityManager INSTANCE { get; } = new EntityManager();

        /// <summary>Adds the entities, or replaces the ones with the same id, and tells the listeners.</summary>
        internal void Register(IEnumerable<object> items)
        {
            foreach (var item in items)
            {
                var eventType = EntityEventType.Added;
                if (item is Entity entity)
                {
                    if (byId.TryGetValue(entity.Id, out var old))
                    {
                        entities.Remove(old);
                        eventType = EntityEventType.Updated;
                    }
                    byId[entity.Id] = item;
                }
                entities.Add(item);
                foreach (var listener in listeners.Where(l => l.Key.IsInstanceOfType(item)).ToList())
                    listener.Value(item, eventType);
            }
        }

        internal void Register(params object[] items) => Register((IEnumerable<object>)items);

        /// <summary>The entity with the id, or null.</summary>
        public T Get<T>(Guid id) where T : class => byId.TryGetValue(id, out var item) ? item as T : null;

        public IList<T> GetAll<T>() => entities.OfType<T>().ToList();

        public IList<T> GetAll<T>(Func<T, bool> predicate) => entities.OfType<T>().Where(predicate).ToList();

        public IList<T> GetAllNotDeleted<T>() => GetAll<T>(item => !(item is Entity entity && entity.Deleted));

        public IList<T> GetAllNotDeleted<T>(Func<T, bool> predicate) => GetAllNotDeleted<T>().Where(predicate).ToList();

        /// <summary>The one entity of the type (a settings object), or null.</summary>
        public T GetSingleton<T>() => entities.OfType<T>().SingleOrDefault();

        /// <summary>Calls listener with every entity of type T registered from now on.</summary>
        public void AddListener<T>(Action<T, EntityEventType> listener) =>
            listeners.Add(new KeyValuePair<Type, Action<object, EntityEventType>>(typeof(T), (item, type) => listener((T)item, type)));
    }

    public static class EntityExtensions
    {
        public static IEnumerable<T> WhereNotDeleted<T>(this IEnumerable<T> entities) where T : Entity => entities.Where(e => !e.Deleted);
    }
}
