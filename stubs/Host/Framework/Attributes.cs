// Stand-in for the back-office host's attributes: its own copy of the JetBrains code annotations
// (Brarovo.Framework.Attributes.JetBrains: markers for values that may or may not be null, results that must be
// used, members used from outside) and the localized enum descriptions (Brarovo.Framework.Attributes).
using System;

namespace Brarovo.Framework.Attributes.JetBrains
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class CanBeNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class NotNullAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class MustUseReturnValueAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class PublicAPIAttribute : Attribute
    {
    }
}

namespace Brarovo.Framework.Attributes
{
    /// <summary>Marks an enum whose values' [Description] texts are keys of a resource class.</summary>
    [AttributeUsage(AttributeTargets.Enum)]
    public sealed class LocalizedDescriptionAttribute : Attribute
    {
        public LocalizedDescriptionAttribute(Type resourceType)
        {
            ResourceType = resourceType;
        }

        public Type ResourceType { get; }
    }
}
