/*
 * Declares two handler signatures, one taking `BackupEventArgs` and one taking
 * `BackupInfoEventArgs`, each with a sender.
 */
using System;
using BELMEZA.NorriLor.Base;
using BELMEZA.NorriLor.Database;

namespace BELMEZA.NorriLor.Engine
{
    public delegate void BackupEventHandler(Object sender, BackupEventArgs e);
    public delegate void BackupInfoEventHandler(Object sender, BackupInfoEventArgs e);
}
