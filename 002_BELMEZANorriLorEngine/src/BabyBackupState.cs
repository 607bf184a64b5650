/*
 * Backup states, from idle through failed and canceled to backing up, stored as short values.
 */
using BELMEZA.NorriLor.Database;
using BELMEZA.NorriLor.Base;

namespace BELMEZA.NorriLor.Engine
{
    public enum BabyBackupState : short
    {
        Idle = 0,
        Failed = 1,
        Canceled = 2,
        Backuping = 3
    }
}
