/*
 * Describes one field of a procedure template. The typed constructor derives Key from the
 * lowercased type and display name: type "Note" with name "Part Number" gives "note_part_number".
 */
namespace ELNERA.XRProjBase
{
    public class ProcedureFieldTemplate
    {
        public string Key { get; set; }
        public string DisplayName { get; set; }
        public ProcedureElementType Type { get; set; }

        public ProcedureFieldTemplate(ProcedureElementType type, string displayName)
        {
            Key = $"{type.ToString().ToLower()}_{displayName.ToLower().Replace(" ", "_")}";
            DisplayName = displayName;
            Type = type;
        }

        /// <summary>
        /// Leaves every property unset, for code that fills them afterwards, such as a
        /// deserializer.
        /// </summary>
        public ProcedureFieldTemplate()
        {
            
        }
    }
}
