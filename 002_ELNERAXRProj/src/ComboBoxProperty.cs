/*
 * Binds an int member to a combo box whose option names come either from a fixed array or from a
 * function that is called each time the names are requested.
 */
using System;
using Sirenix.Utilities;

namespace ELNERA.XRProj
{
    public class ComboBoxProperty : GenericProperty<int>
    {
        private string[] _names;
        private Func<string[]> _getNames;
        
        public void SetNames(string[] names) => _names = names;
        public void SetNamesFunction(Func<string[]> getNames) => _getNames = getNames;
        /// <summary>
        /// A non-empty array from SetNames wins; an empty or null one falls back to the function,
        /// and with no function set the result is null.
        /// </summary>
        public string[] GetNames() => !_names.IsNullOrEmpty() ? _names : _getNames?.Invoke();

        public ComboBoxProperty(string name, MemberGetter @get, MemberSetter @set) : base(name, @get, @set)
        {
        }
    }
}
