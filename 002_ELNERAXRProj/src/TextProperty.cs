namespace ELNERA.XRProj
{
    /// <summary>
    /// Text property; a read-only one is shown but takes no edits.
    /// </summary>
    public class TextProperty : GenericProperty<string>
    {
        public bool Multiline { get; set; }
        public int LineCount { get; set; } = 1;
        public bool IsReadOnly { get; set; }

        public TextProperty(string name, MemberGetter get, MemberSetter set) : base(name, get, set)
        {
        }
    }
}
