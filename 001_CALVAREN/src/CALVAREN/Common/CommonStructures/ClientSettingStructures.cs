using System;

namespace CALVAREN.Common.CommonStructures
{
    /// <summary>
    /// The client's batch size of one master file, as the default settings fill it (name, batch
    /// size, locked, flags and the second size). The server's copy keeps only name, size and lock.
    /// </summary>
    [Serializable]
    public sealed class BatchSizeSettingStructure
    {
        public string Name { get; set; }

        public int BatchSize { get; set; }

        public bool LockBatchSize { get; set; }

        public bool Insert { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }

        public int MinBatchSize { get; set; }

        public void asza(string value) => this.Name = value;

        public void aszc(int value) => this.BatchSize = value;

        public void asze(bool value) => this.LockBatchSize = value;

        public void aszg(bool value) => this.Insert = value;

        public void aszi(bool value) => this.Update = value;

        public void aszk(bool value) => this.Delete = value;

        public void aszm(int value) => this.MinBatchSize = value;
    }

    /// <summary>A master file's name and the ERP menu id that grants access to it.</summary>
    [Serializable]
    public sealed class MenuIdSettingStructure
    {
        public string Name { get; set; }

        public string MenuId { get; set; }

        public void aszq(string value) => this.Name = value;

        public void aszs(string value) => this.MenuId = value;
    }
}
