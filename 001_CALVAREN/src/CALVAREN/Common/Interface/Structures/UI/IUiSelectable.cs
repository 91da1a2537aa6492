/*
 * Declares selection state shared by UI fields and master files; field selection adds a mandatory
 * mode and a default check, master-file selection a plain mandatory flag.
 */
namespace CALVAREN.Common.Interface.Structures.UI
{
    public interface IUiSelectable
    {
        bool IsSelected { get; set; }
    }

    public interface IUiSelectableField : IUiSelectable
    {
        MandatoryMode Mandatory { get; set; }
        bool DefaultChecked { get; set; }
    }

    public interface IUiSelectableMasterFile : IUiSelectable
    {
        bool Mandatory { get; set; }
    }
}
