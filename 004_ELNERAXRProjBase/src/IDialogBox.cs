namespace ELNERA.XRProjBase
{
    /// <summary>
    /// The one message dialog of the application: a title, a text and a row of buttons.
    /// </summary>
    public interface IDialogBox
    {
        string Title { get; }
        string Content { get; }
        ButtonFX[] Buttons { get; }

        void CloseDialog();
        void ClearButtons();
        void ShowDialog(string title, string text);
        void ShowDialog(string title, string text, params DialogButton[] buttons);
    }
}
