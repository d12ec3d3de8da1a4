/*
 * Shows or hides a titled picker of group presets and passes create, select, remove and rename
 * actions on GroupPresetObject entries to its backing LibraryGroupPresetCollection.
 */
namespace ELNERA.XRProj
{
    public interface IGroupPresetSelector
    {
        void Show(string title);
        void Hide();
        void Create(GroupPresetObject data);
        void Select(GroupPresetObject data);
        void Remove(GroupPresetObject data);
        string Edit(GroupPresetObject data, string newName);

        LibraryGroupPresetCollection GetCollection();
    }
}
