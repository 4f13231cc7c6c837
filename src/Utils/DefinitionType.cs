using System;

namespace MinoTia.Security.ResourceSecurityProperties.Utils
{
    /// <summary>
    /// Defines the different types of definitions.
    /// </summary>
    [Flags()]
    public enum DefinitionType
    {
        /// <summary>
        /// Represents no type.
        /// </summary>
        None = 0x00,
        /// <summary>
        /// Represents a role.
        /// </summary>
        Role = 0x01,
        /// <summary>
        /// Represents an operation.
        /// </summary>
        Operation = 0x02,
        /// <summary>
        /// Represents a task.
        /// </summary>
        Task = 0x04,
        /// <summary>
        /// Represents a resource.
        /// </summary>
        Resource = 0x08
    }
}
