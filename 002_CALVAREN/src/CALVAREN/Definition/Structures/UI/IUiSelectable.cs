using CALVAREN.Common;

namespace CALVAREN.Definition.Structures.UI
{
    public interface IUiSelectable
    {
        bool IsSelected { get; set; }
    }

    public interface IUiSelectableField : IUiSelectable
    {
        /// <summary>
        /// Fields carry a mandatory mode, while master files have only a simple flag.
        /// </summary>
        Mandatory Mandatory { get; set; }
        bool DefaultChecked { get; set; }
    }

    public interface IUiSelectableMasterFile : IUiSelectable
    {
        bool Mandatory { get; set; }
    }
}
