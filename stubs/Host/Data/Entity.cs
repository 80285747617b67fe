// Stand-in for the back-office host's persisted entity base (Brarovo.Data.Entity).
using System;

namespace Brarovo.Data
{
    /// <summary>
    /// A persisted entity. Two instances with the same id stand for the same entity (the server
    /// and JSON hand out copies, and ids are unique across entities), so equality goes by id.
    /// </summary>
    public abstract class Entity
    {
        protected Entity() : this(Guid.NewGuid()) { }

        protected Entity(Guid id) { Id = id; }

        public Guid Id { get; set; }

        public bool Deleted { get; set; }

        public override bool Equals(object obj) =>
            ReferenceEquals(this, obj) || (obj is Entity other && other.Id == Id);

        public override int GetHashCode() => Id.GetHashCode();

        public override string ToString() => GetType().Name + " " + Id;
    }
}
