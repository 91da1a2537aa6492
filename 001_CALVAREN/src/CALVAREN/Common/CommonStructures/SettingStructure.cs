/*
 * Holds one application-wide settings object: scalar options, five text slots, a list of excluded
 * items, and two preset lists of per-name entries. Each option has one private field and a plain
 * Get/Set pair that reads or overwrites it, with no validation. The constructor applies the
 * defaults in a fixed order: scalar values first, then the list of BatchSizeSettingStructure
 * entries, then the list of MenuIdSettingStructure entries. Every name and default string comes
 * from ResourceStrings.hjs called with a negative integer key. Because the class is
 * [Serializable], its private fields make up the persisted shape.
 */
using System;
using System.Collections.Generic;

namespace CALVAREN.Common.CommonStructures
{
    /// <summary>
    /// 設定
    /// </summary>
    [Serializable]
    public sealed class SettingStructure
    {
        /// <summary>
        /// The five text fields start as empty strings rather than null, so string methods can be
        /// called on them before any setter runs.
        /// </summary>
        private string primaryText;

        private string secondaryText;

        private string tertiaryText;

        private string quaternaryText;

        private string quinaryText;

        /// <summary>
        /// The constructor never assigns this field, so it starts at the int default of 0.
        /// </summary>
        private int index;

        /// <summary>
        /// The constructor never assigns this field, so a new instance starts with false.
        /// </summary>
        private bool isLegacyMode;

        /// <summary>
        /// Starts as an empty list, not null, so callers can enumerate or add to it at once.
        /// </summary>
        private List<string> excludedItems;

        private bool showToolbar;

        /// <summary>
        /// The constructor leaves this one at false, unlike the neighbouring toolbar and status bar
        /// flags, which start true.
        /// </summary>
        private bool useCache;

        private bool showStatusBar;

        private bool autoRefresh;

        /// <summary>
        /// Left at false by the constructor.
        /// </summary>
        private bool allowMultiSelect;

        /// <summary>
        /// The constructor sets this to 2. No code here limits its range.
        /// </summary>
        private int maxParallelism;

        private string defaultFolderName;

        private bool isCompressionEnabled;

        /// <summary>
        /// Left at false by the constructor.
        /// </summary>
        private bool isVerbose;

        private int maxRetries;

        private int minBatchSize;

        private int defaultBatchSize;

        private bool isAutoSave;

        /// <summary>
        /// Left at false by the constructor.
        /// </summary>
        private bool isPrefetchEnabled;

        private int maxCacheSize;

        private bool isSyncEnabled;

        private int timeoutSeconds;

        private int maxRecords;

        /// <summary>
        /// Stored separately from timeoutSeconds. Nothing here converts or ties one value to the
        /// other.
        /// </summary>
        private int readTimeoutMs;

        /// <summary>
        /// This flag and the three that follow, except isNotifyEnabled, are left at false by the
        /// constructor.
        /// </summary>
        private bool isLoggingEnabled;

        private bool isTraceEnabled;

        private bool isNotifyEnabled;

        private bool isStrictMode;

        private bool isReadOnly;

        /// <summary>
        /// The constructor fills this with 45 preset entries. A setter call can replace the whole
        /// list.
        /// </summary>
        private List<BatchSizeSettingStructure> batchSizes;

        /// <summary>
        /// The constructor fills this with 46 preset entries, each pairing a name key with a second
        /// key.
        /// </summary>
        private List<MenuIdSettingStructure> menuIds;

        /// <summary>
        /// Assigns the scalar defaults first, then builds each list in a local variable and stores
        /// it in its field only once it is complete. Any field not named here keeps the language
        /// default of false or 0. With a formatter that honours [Serializable], deserialization
        /// does not run this constructor, so these defaults apply only to instances created with
        /// new.
        /// </summary>
        public SettingStructure()
        {
            primaryText = string.Empty;
            secondaryText = string.Empty;
            tertiaryText = string.Empty;
            quaternaryText = string.Empty;
            quinaryText = string.Empty;
            excludedItems = new List<string>();
            showToolbar = true;
            showStatusBar = true;
            autoRefresh = true;
            maxParallelism = 2;
            // The default folder name is resolved through ResourceStrings.hjs at construction
            // time, so each new instance gets whatever that call returns then. It is not a
            // literal.
            defaultFolderName = ResourceStrings.hjs(-994896941);
            isCompressionEnabled = true;
            maxRetries = 10;
            minBatchSize = 1000;
            defaultBatchSize = 100;
            isAutoSave = true;
            maxCacheSize = 50000;
            isSyncEnabled = true;
            timeoutSeconds = 30;
            maxRecords = 150000;
            readTimeoutMs = 30000;
            isNotifyEnabled = true;

            // Built in a local list and assigned to batchSizes only after all 45 entries are
            // added.
            List<BatchSizeSettingStructure> batchSizeList = new List<BatchSizeSettingStructure>();
            // One variable is reused for every entry. Each new call makes a separate object before
            // Add, so the entries in the list never share an instance.
            BatchSizeSettingStructure batchSize;

            // Twenty-seven of the 45 entries call only asza with a name key. Their other members
            // keep whatever BatchSizeSettingStructure sets on its own.
            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994896898));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994896912));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897024));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897004));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994896988));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994896970));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897062));
            batchSizeList.Add(batchSize);

            // This entry adds aszc(1) and asze(true) after the name. Four other entries use
            // exactly this same pair and nothing more.
            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897041));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897027));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897140));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897128));
            batchSizeList.Add(batchSize);

            // The fullest shape: aszc(1), asze(true), aszg(true), aszm(1), aszi(true),
            // aszk(false). Eight entries use exactly these six values.
            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897115));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(true);
            batchSize.aszm(1);
            batchSize.aszi(true);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994897103));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890537));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890527));
            batchSizeList.Add(batchSize);

            // Calls only aszc, with 100 rather than 1. One other entry does the same, and a third
            // passes 1000.
            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890512));
            batchSize.aszc(100);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890624));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890592));
            batchSize.aszc(100);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890682));
            batchSizeList.Add(batchSize);

            // The only entry that passes 1000 to aszc.
            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890670));
            batchSize.aszc(1000);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890634));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890743));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890732));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(true);
            batchSize.aszm(1);
            batchSize.aszi(true);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890716));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(true);
            batchSize.aszm(1);
            batchSize.aszi(true);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890700));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(true);
            batchSize.aszm(1);
            batchSize.aszi(true);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890300));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890282));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890264));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(true);
            batchSize.aszm(1);
            batchSize.aszi(true);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            // A variant of the six-call shape: aszg(false), aszm(100) and aszi(false) replace
            // true, 1 and true. Only this entry and one later entry use it.
            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890252));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(false);
            batchSize.aszm(100);
            batchSize.aszi(false);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890343));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890324));
            batchSizeList.Add(batchSize);

            // The second and last entry with the aszg(false), aszm(100), aszi(false) variant.
            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890315));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(false);
            batchSize.aszm(100);
            batchSize.aszi(false);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890429));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890410));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(true);
            batchSize.aszm(1);
            batchSize.aszi(true);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890393));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(true);
            batchSize.aszm(1);
            batchSize.aszi(true);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890380));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSize.aszg(true);
            batchSize.aszm(1);
            batchSize.aszi(true);
            batchSize.aszk(false);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890466));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890479));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890435));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890042));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890027));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890008));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994889992));
            batchSize.aszc(1);
            batchSize.asze(true);
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890105));
            batchSizeList.Add(batchSize);

            batchSize = new BatchSizeSettingStructure();
            batchSize.asza(ResourceStrings.hjs(-994890094));
            batchSizeList.Add(batchSize);

            // The field gets the finished list here. Until this point it held null.
            batchSizes = batchSizeList;

            // Each name key used in batchSizes also appears here, but the order differs and one
            // key appears here only. The 45 batch entries and 46 menu entries therefore cannot be
            // matched by position, only by name.
            List<MenuIdSettingStructure> menuIdList = new List<MenuIdSettingStructure>();
            // Each CreateMenuId call takes a name key first and a second key, both resolved
            // through ResourceStrings.hjs.
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994896898), ResourceStrings.hjs(-994890077)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994896912), ResourceStrings.hjs(-994890060)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897024), ResourceStrings.hjs(-994890167)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897004), ResourceStrings.hjs(-994890150)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994896988), ResourceStrings.hjs(-994890129)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994896970), ResourceStrings.hjs(-994890144)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897062), ResourceStrings.hjs(-994890123)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897041), ResourceStrings.hjs(-994890234)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897027), ResourceStrings.hjs(-994890213)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897140), ResourceStrings.hjs(-994890196)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897128), ResourceStrings.hjs(-994890207)));
            // The menu order departs from the batch order here: this name key is second to last in
            // batchSizes.
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890105), ResourceStrings.hjs(-994890190)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897115), ResourceStrings.hjs(-994889785)));
            // This name key is the last entry in batchSizes but appears early in this list.
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890094), ResourceStrings.hjs(-994889768)));
            // This key and the next two come in a different order here than in batchSizes.
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890527), ResourceStrings.hjs(-994889747)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994897103), ResourceStrings.hjs(-994889730)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890537), ResourceStrings.hjs(-994889741)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890512), ResourceStrings.hjs(-994889852)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890624), ResourceStrings.hjs(-994889831)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890592), ResourceStrings.hjs(-994889814)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890682), ResourceStrings.hjs(-994889793)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890670), ResourceStrings.hjs(-994889808)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890634), ResourceStrings.hjs(-994889915)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890743), ResourceStrings.hjs(-994889898)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890732), ResourceStrings.hjs(-994889877)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890716), ResourceStrings.hjs(-994889860)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890700), ResourceStrings.hjs(-994889871)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890300), ResourceStrings.hjs(-994889982)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890282), ResourceStrings.hjs(-994889961)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890264), ResourceStrings.hjs(-994889944)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890252), ResourceStrings.hjs(-994889923)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890343), ResourceStrings.hjs(-994891570)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890324), ResourceStrings.hjs(-994891581)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890315), ResourceStrings.hjs(-994891564)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890429), ResourceStrings.hjs(-994891543)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890410), ResourceStrings.hjs(-994891526)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890393), ResourceStrings.hjs(-994891633)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890380), ResourceStrings.hjs(-994891648)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890466), ResourceStrings.hjs(-994891627)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890479), ResourceStrings.hjs(-994891610)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890435), ResourceStrings.hjs(-994891589)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890042), ResourceStrings.hjs(-994891700)));
            // This name key has no matching entry in batchSizes, which is why this list has one
            // more entry.
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994891711), ResourceStrings.hjs(-994891650)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890027), ResourceStrings.hjs(-994891661)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994890008), ResourceStrings.hjs(-994891772)));
            menuIdList.Add(CreateMenuId(ResourceStrings.hjs(-994889992), ResourceStrings.hjs(-994891751)));
            // Assigned only after all 46 entries are added, as with batchSizes.
            menuIds = menuIdList;
        }

        /// <summary>
        /// Makes a new MenuIdSettingStructure, passes the first argument to aszq and the second to
        /// aszs in that order, and returns the object. Each call yields a distinct instance.
        /// </summary>
        private static MenuIdSettingStructure CreateMenuId(string name, string menuId)
        {
            MenuIdSettingStructure item = new MenuIdSettingStructure();
            item.aszq(name);
            item.aszs(menuId);
            return item;
        }

        /// <summary>
        /// Returns an empty string on a new instance, or whatever was last passed to the setter,
        /// which may be null.
        /// </summary>
        public string GetPrimaryText()
        {
            return primaryText;
        }

        /// <summary>
        /// Stores the argument as given. Null is not replaced with an empty string, so a later get
        /// can return null.
        /// </summary>
        public void SetPrimaryText(string a)
        {
            primaryText = a;
        }

        public string GetSecondaryText()
        {
            return secondaryText;
        }

        public void SetSecondaryText(string a)
        {
            secondaryText = a;
        }

        public string GetTertiaryText()
        {
            return tertiaryText;
        }

        public void SetTertiaryText(string a)
        {
            tertiaryText = a;
        }

        public string GetQuaternaryText()
        {
            return quaternaryText;
        }

        public void SetQuaternaryText(string a)
        {
            quaternaryText = a;
        }

        public string GetQuinaryText()
        {
            return quinaryText;
        }

        public void SetQuinaryText(string a)
        {
            quinaryText = a;
        }

        /// <summary>
        /// Returns 0 until SetIndex is called.
        /// </summary>
        public int GetIndex()
        {
            return index;
        }

        /// <summary>
        /// Stores any int unchanged, including negative values. No range check is made against
        /// either list.
        /// </summary>
        public void SetIndex(int a)
        {
            index = a;
        }

        public bool GetIsLegacyMode()
        {
            return isLegacyMode;
        }

        public void SetIsLegacyMode(bool a)
        {
            isLegacyMode = a;
        }

        /// <summary>
        /// Returns the field's own List reference, not a copy, so adding to or removing from the
        /// result changes this object's stored items.
        /// </summary>
        public List<string> GetExcludedItems()
        {
            return excludedItems;
        }

        /// <summary>
        /// Replaces the list reference itself. A null argument is stored, and GetExcludedItems then
        /// returns null.
        /// </summary>
        public void SetExcludedItems(List<string> a)
        {
            excludedItems = a;
        }

        /// <summary>
        /// True on a new instance.
        /// </summary>
        public bool GetShowToolbar()
        {
            return showToolbar;
        }

        public void SetShowToolbar(bool a)
        {
            showToolbar = a;
        }

        /// <summary>
        /// False on a new instance.
        /// </summary>
        public bool GetUseCache()
        {
            return useCache;
        }

        public void SetUseCache(bool a)
        {
            useCache = a;
        }

        public bool GetShowStatusBar()
        {
            return showStatusBar;
        }

        public void SetShowStatusBar(bool a)
        {
            showStatusBar = a;
        }

        /// <summary>
        /// True on a new instance.
        /// </summary>
        public bool GetAutoRefresh()
        {
            return autoRefresh;
        }

        public void SetAutoRefresh(bool a)
        {
            autoRefresh = a;
        }

        public bool GetAllowMultiSelect()
        {
            return allowMultiSelect;
        }

        public void SetAllowMultiSelect(bool a)
        {
            allowMultiSelect = a;
        }

        /// <summary>
        /// Returns 2 on a new instance.
        /// </summary>
        public int GetMaxParallelism()
        {
            return maxParallelism;
        }

        /// <summary>
        /// Accepts any int, including 0 or a negative value, without checks.
        /// </summary>
        public void SetMaxParallelism(int a)
        {
            maxParallelism = a;
        }

        /// <summary>
        /// Returns the string resolved by ResourceStrings.hjs in the constructor, unless it has
        /// been overwritten since.
        /// </summary>
        public string GetDefaultFolderName()
        {
            return defaultFolderName;
        }

        public void SetDefaultFolderName(string a)
        {
            defaultFolderName = a;
        }

        /// <summary>
        /// True on a new instance.
        /// </summary>
        public bool GetIsCompressionEnabled()
        {
            return isCompressionEnabled;
        }

        public void SetIsCompressionEnabled(bool a)
        {
            isCompressionEnabled = a;
        }

        public bool GetIsVerbose()
        {
            return isVerbose;
        }

        public void SetIsVerbose(bool a)
        {
            isVerbose = a;
        }

        /// <summary>
        /// Returns 10 on a new instance.
        /// </summary>
        public int GetMaxRetries()
        {
            return maxRetries;
        }

        public void SetMaxRetries(int a)
        {
            maxRetries = a;
        }

        /// <summary>
        /// Returns 1000 on a new instance.
        /// </summary>
        public int GetMinBatchSize()
        {
            return minBatchSize;
        }

        /// <summary>
        /// Stored as given. Nothing here compares it with defaultBatchSize, which defaults to 100.
        /// </summary>
        public void SetMinBatchSize(int a)
        {
            minBatchSize = a;
        }

        /// <summary>
        /// Returns 100 on a new instance.
        /// </summary>
        public int GetDefaultBatchSize()
        {
            return defaultBatchSize;
        }

        public void SetDefaultBatchSize(int a)
        {
            defaultBatchSize = a;
        }

        /// <summary>
        /// True on a new instance.
        /// </summary>
        public bool GetIsAutoSave()
        {
            return isAutoSave;
        }

        public void SetIsAutoSave(bool a)
        {
            isAutoSave = a;
        }

        public bool GetIsPrefetchEnabled()
        {
            return isPrefetchEnabled;
        }

        public void SetIsPrefetchEnabled(bool a)
        {
            isPrefetchEnabled = a;
        }

        /// <summary>
        /// Returns 50000 on a new instance.
        /// </summary>
        public int GetMaxCacheSize()
        {
            return maxCacheSize;
        }

        public void SetMaxCacheSize(int a)
        {
            maxCacheSize = a;
        }

        /// <summary>
        /// True on a new instance.
        /// </summary>
        public bool GetIsSyncEnabled()
        {
            return isSyncEnabled;
        }

        public void SetIsSyncEnabled(bool a)
        {
            isSyncEnabled = a;
        }

        /// <summary>
        /// Returns 30 on a new instance.
        /// </summary>
        public int GetTimeoutSeconds()
        {
            return timeoutSeconds;
        }

        public void SetTimeoutSeconds(int a)
        {
            timeoutSeconds = a;
        }

        /// <summary>
        /// Returns 150000 on a new instance.
        /// </summary>
        public int GetMaxRecords()
        {
            return maxRecords;
        }

        public void SetMaxRecords(int a)
        {
            maxRecords = a;
        }

        /// <summary>
        /// Returns 30000 on a new instance. The stored number is not scaled or converted.
        /// </summary>
        public int GetReadTimeoutMs()
        {
            return readTimeoutMs;
        }

        public void SetReadTimeoutMs(int a)
        {
            readTimeoutMs = a;
        }

        public bool GetIsLoggingEnabled()
        {
            return isLoggingEnabled;
        }

        public void SetIsLoggingEnabled(bool a)
        {
            isLoggingEnabled = a;
        }

        public bool GetIsTraceEnabled()
        {
            return isTraceEnabled;
        }

        public void SetIsTraceEnabled(bool a)
        {
            isTraceEnabled = a;
        }

        /// <summary>
        /// True on a new instance.
        /// </summary>
        public bool GetIsNotifyEnabled()
        {
            return isNotifyEnabled;
        }

        public void SetIsNotifyEnabled(bool a)
        {
            isNotifyEnabled = a;
        }

        /// <summary>
        /// False on a new instance.
        /// </summary>
        public bool GetIsStrictMode()
        {
            return isStrictMode;
        }

        public void SetIsStrictMode(bool a)
        {
            isStrictMode = a;
        }

        /// <summary>
        /// False on a new instance. The other setters in this class do not read this flag, so it
        /// does not block their writes.
        /// </summary>
        public bool GetIsReadOnly()
        {
            return isReadOnly;
        }

        public void SetIsReadOnly(bool a)
        {
            isReadOnly = a;
        }

        /// <summary>
        /// Returns the live list of entries, not a copy. Changing an entry or the list through this
        /// reference changes this settings object.
        /// </summary>
        public List<BatchSizeSettingStructure> GetBatchSizes()
        {
            return batchSizes;
        }

        /// <summary>
        /// Replaces all 45 constructor-built entries with the given list, or with null if null is
        /// passed.
        /// </summary>
        public void SetBatchSizes(List<BatchSizeSettingStructure> a)
        {
            batchSizes = a;
        }

        /// <summary>
        /// Returns the live list. Entries are not indexed by name, so lookups by name must search
        /// the list.
        /// </summary>
        public List<MenuIdSettingStructure> GetMenuIds()
        {
            return menuIds;
        }

        /// <summary>
        /// Replaces the whole list, including the 46 preset pairs. Nothing here re-checks it
        /// against batchSizes.
        /// </summary>
        public void SetMenuIds(List<MenuIdSettingStructure> a)
        {
            menuIds = a;
        }
    }
}
