// Stand-in for the back-office host's persisted entity base (Brarovo.Data.Entity).
using System;

namespace Brarovo.Data
{
    public abstract class Entity
    {
        protected Entity() : this(Guid.NewGuid()) { }

        protected Entity(Guid id) { Id = id; }

        public Guid Id { get; set; }

        public bool Deleted { get; set; }

        public override string ToString() => GetType().Name + " " + Id;
    }
}
