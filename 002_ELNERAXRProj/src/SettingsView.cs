/*
 * Settings screen that fills a language dropdown and a hotkey list. Start builds the dropdown
 * options, selects the active language without raising the change event, and only then listens for
 * changes. A new selection is turned into a language id and made active. The hotkey list gets
 * every command already registered with the injected hotkey manager and then follows later
 * additions.
 */
using ELNERA.Localization;
using ELNERA.XRProj;
using System.Linq;
using TMPro;
using UnityEngine.Events;
using Zenject;

public class SettingsView : EditorView
{
    public UndoDropDown LanguageDropDown;

    [Inject]
    private IHotkeyManager _hotkey;

    public override string Id => "Settings";

    public HotkeyList HotkeyList;

    private Language[] _languages;

    private LocalizationSource _localizationSource => LocalizationSource.Instance;

    void Start()
    {
        SetupLanguages();

        LanguageDropDown.onValueChanged.AddListener(OnChangeLanguage);

        PrepareHotkeyList();
    }

    private void SetupLanguages()
    {
        var component = LanguageDropDown.Input;
        component.ClearOptions();

        // Options follow Languages.Values order, while selection maps indices through LanguageIds,
        // so both collections must list languages in the same order.
        component.AddOptions(_localizationSource.Languages.Values.Select(lang => lang.Name + " (" + lang.LanguageId + ")").ToList());

        // Not notifying keeps this initial selection from going through OnChangeLanguage.
        component.SetValueWithoutNotify(_localizationSource.LanguageIds.IndexOf(_localizationSource.ActiveLanguageId));
    }

    private int GetActiveLanguageIndex()
    {
        var activeLanguage = LocalizationSource.Instance.ActiveLanguage;
        var activeLanguageIndex = 0;

        for (int i = 0; i < _languages.Length; i++)
        {
            if (_languages[i].LanguageId == activeLanguage.LanguageId)
            {
                activeLanguageIndex = i;
                break;
            }
        }

        return activeLanguageIndex;
    }

    private void OnChangeLanguage(int index)
    {
        var langId = _localizationSource.LanguageIds[index];
        _localizationSource.SetActiveLanguage(langId);
    }

    private void PrepareHotkeyList()
    {
        foreach (var command in _hotkey.Commands)
        {
            HotkeyList.AddCommand(command);
        }

        // Existing commands are added first; the subscription then appends any command registered
        // after Start.
        _hotkey.OnAddCommand += HotkeyList.AddCommand;
    }
}
