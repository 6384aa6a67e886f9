/*
 * Defines internal exceptions that hold only a message and add no fields of their own, so callers
 * can tell the cases apart only by type.
 */
using System;

namespace Workspaces
{
    /// <summary>
    /// Catching this base type also catches all five subclasses declared below, since each one
    /// passes its message straight through to Exception.
    /// </summary>
    internal class WorkspaceException : Exception
    {
        public WorkspaceException(string message) : base(message)
        {
        }
    }

    internal class WorkspaceMountPointException : WorkspaceException
    {
        public WorkspaceMountPointException(string message) : base(message)
        {
        }
    }

    internal class WorkspaceNoAvailableDriveLetterException : WorkspaceException
    {
        public WorkspaceNoAvailableDriveLetterException(string message) : base(message)
        {
        }
    }

    internal class WorkspaceUNCPathException : WorkspaceException
    {
        public WorkspaceUNCPathException(string message) : base(message)
        {
        }
    }

    internal class WorkspaceNoPropertiesForParentDriveException : WorkspaceException
    {
        public WorkspaceNoPropertiesForParentDriveException(string message) : base(message)
        {
        }
    }

    internal class WorkspaceOutOfSupportException : WorkspaceException
    {
        public WorkspaceOutOfSupportException(string message) : base(message)
        {
        }
    }
}
