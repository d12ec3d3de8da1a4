/*
 * Resolves Value by replacing its {key} tokens, so plain text without braces is passed through
 * unchanged.
 */
using ELNERA.Localization;

public abstract class TextLocalizer : Localizer
{
    protected override void Locate() { UpdateText(Value.GetLocalizedText()); }

    protected abstract void UpdateText(string text);
}
