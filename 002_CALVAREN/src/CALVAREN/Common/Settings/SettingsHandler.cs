/*
 * Loads settings from the service, adds batch sizes kept from the previous load, and writes
 * settings back. Refresh fetches the settings, merges them through the lazily created instance and
 * stores the result in a static field. Save, and the public branch of Refresh, send the values
 * read through SettingsManager.
 */
using CALVAREN.Common.CommonStructures;
using CALVAREN.Service;
using System.Linq;

namespace CALVAREN.Common.Settings
{
    /// <summary>
    /// Singleton responsible for fetching and saving settings
    /// </summary>
    internal sealed class SettingsHandler
    {
        private static SettingStructure _settings;

        private static SettingsHandler _instance;

        private readonly static CALVARENService Service = new CALVARENService();

        /// <summary>
        /// The settings of the load: the same cache that SettingsManager holds and the loader
        /// fills, so the validators see the user's settings and the load's parameters.
        /// </summary>
        public static SettingStructure Settings { get { return SettingsManager.GetSettings(); } }

        public static SettingsHandler Instance
        {
            get
            {
                // Created on first access and reused after that.
                if (_instance != null) return _instance;
                _instance = new SettingsHandler();
                return _instance;
            }
        }

        public static void Refresh()
        {
            var newSettings = Service.GetSetting();
            // A null reply leaves the stored settings unchanged and saves nothing.
            if (newSettings == null)
            {
                return;
            }
            // A null or empty session user id counts as public, and only then does Refresh also
            // save.
            var isPublic = string.IsNullOrEmpty(Agresso.Foundation.AppContext.Session.UserId);
            var mergedSettings = Instance.MergeSettings(newSettings);
            _settings = mergedSettings;
            if (isPublic)
            {
                Service.SaveSettings(Settings, Settings.BatchSizes.Values.ToList());
            }
        }

        public static void Save()
        {
            Service.SaveSettings(Settings, Settings.BatchSizes.Values.ToList());
        }

        private SettingStructure MergeSettings(SettingStructure newSettings)
        {
            if (_settings != null)
            {
                // Batch sizes from the previous load whose Name is missing from the new set are
                // added to it under that Name, so new values win. Old A,B and new B,C give new B,C
                // plus old A. On the first call nothing is added. The new object is changed in
                // place.
                foreach (var defaultSize in _settings.BatchSizes.Values)
                {
                    if (newSettings.BatchSizes.Values.All(x => x.Name != defaultSize.Name))
                    {
                        newSettings.BatchSizes.Add(defaultSize.Name, defaultSize);
                    }
                }
            }
            return newSettings;
        }
    }
}
