/*
 * Declares a reader that returns master files asynchronously as a list from a source described by
 * ControlFileInfo, and exposes a progress event.
 */
using MessageDialog = global::DialogService;
using System;
using System.Threading.Tasks;
using CALVAREN.Common.Interface.Structures;
using System.Collections.Generic;
using System.ComponentModel;

namespace CALVAREN.Common.Interface
{
    public interface IReader
    {
        event EventHandler<ProgressEventArgs> ProgressEvt;
        /// <summary>
        /// uiThread is an ISynchronizeInvoke, the standard hook for running calls on the thread
        /// that owns it.
        /// </summary>
        Task<List<IMasterFile>> Read(ISynchronizeInvoke uiThread, ControlFileInfo fileInfo, IMasterFile masterFileDefinition, MessageDialog dialog);
        Task<List<IMasterFile>> Read(ISynchronizeInvoke uiThread, ControlFileInfo fileInfo, ICombinedMasterFile combinedMasterFileDef, IMasterFile masterFileDef, bool validateContextValues, MessageDialog dialog);
        /// <summary>
        /// Returns a ControlFileInfo for a path, the type both Read overloads take.
        /// </summary>
        ControlFileInfo GetControlValues(string path);
    }
}
