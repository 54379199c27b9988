/*
 * Backup scope: every file, or only the folders the user selected.
 */
namespace RenleNo.Settings
{
    public enum WhatToBackup
    {
        AllFiles,
        SelectedFolders
    }
}
