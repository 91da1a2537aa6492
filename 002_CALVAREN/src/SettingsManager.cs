/*
 * Keeps one cached SettingStructure for the process, filled from CALVARENService. GetSettings
 * builds an empty structure on first use. SyncSettings fetches the service settings, adds any
 * cached batch sizes missing from them, replaces the cache and writes it back when the session has
 * no user. SaveBatchSizes writes the cached settings and batch sizes to the service.
 */
using System;
using System.Linq;

using Agresso.Interface.CoreServices;
using Agresso.Types;

using CALVAREN.Service;
using CALVAREN.Common.CommonStructures;

internal sealed class SettingsManager  
{
    #region Singleton and lazy instantiation
    private static readonly CALVARENService calvarenService = new CALVARENService();

    private static SettingStructure _settings;

    public static SettingStructure GetSettings()
    {
        if (_settings == null)
        {
            // On the first call nothing is cached, so the merge adds nothing and the result has an
            // empty BatchSizes dictionary.
            _settings = GetInstance().GetMergedSettings(new SettingStructure { BatchSizes = new System.Collections.Generic.Dictionary<string, BatchSizeSettingStructure>() });  
        }
        return _settings;
    }

    private static SettingsManager _instance;

    public static SettingsManager GetInstance()
    {
        if (_instance != null)
        {
            return _instance;
        }

        _instance = new SettingsManager();

        return _instance;
    }
    #endregion  

    public static void SyncSettings()
    {
        var setting = calvarenService.GetSetting();
        // A null answer from the service leaves the cache as it was.
        if (setting == null) return;

        var noUser = String.IsNullOrEmpty(Agresso.Foundation.AppContext.Session.UserId);

        var mergedSetting = GetInstance().GetMergedSettings(setting);        

        _settings = mergedSetting;   
        
        // Writes back only when the session has no user id.
        if (noUser) 
        {
            calvarenService.SaveSettings(GetSettings(), GetSettings().BatchSizes.Values.ToList());
        }
    }

    public static void SaveBatchSizes()
    {
        calvarenService.SaveSettings(GetSettings(), GetSettings().BatchSizes.Values.ToList());
    }

    private SettingStructure GetMergedSettings(SettingStructure targetSetting) 
    {
        // Settings read before the first sync have no batch sizes yet.
        if (_settings?.BatchSizes != null)
        {
            foreach (var batchSetting in _settings.BatchSizes.Values)
            {
                var batchSize = batchSetting;
                // Batch sizes are matched by Name and the fetched ones win: cached A and B merged
                // into fetched B and C give fetched B, C, plus cached A.
                if (targetSetting.BatchSizes.Values.All(x => x.Name != batchSize.Name))  
                {
                    targetSetting.BatchSizes.Add(batchSize.Name, batchSize);
                }
            }
        }
        return targetSetting;
    }
}
