using System;

namespace RenroVik
{
    /// <summary>
    /// What an account may do. The eight permissions together make 383, the value of
    /// IOUserInfo.DEFAULT.
    /// </summary>
    [Flags]
    public enum PermissionTypes
    {
        CanDelete = 1,
        CanRename = 2,
        CanDownload = 4,
        CanUpload = 8,
        CanOpenOnPC = 16,
        CanCreateNewFolder = 32,
        CanGetDirectoryContent = 64,
        BitIsValid = 128,
        CanExecutePrefinedCommands = 256
    }
}
