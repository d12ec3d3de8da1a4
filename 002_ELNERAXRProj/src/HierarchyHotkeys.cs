/*
 * Keyboard navigation for a virtualizing tree view, generic over parent and child item types.
 * Awake gets the parenting handler from the subclass, finds the enclosing EditorView and the tree
 * on the same object, and registers hidden Home, Expand, Collapse and Alt+Right ExpandAll commands
 * tagged with that view's id. Each command reads the tree's selection and walks the model through
 * the parenting handler.
 */
using System.Linq;
using Battlehub.UIControls;
using UnityEngine;

namespace ELNERA.XRProj
{
    /// <summary>
    /// TParent is also a TChild, so a selected parent can be passed wherever a child is expected.
    /// </summary>
    public abstract class HierarchyHotkeys<TParent, TChild> : MonoBehaviour where TParent : class, TChild where TChild : class
    {
        private EditorView _view;
        private VirtualizingTreeView _hierarchy;
        [Zenject.Inject] private IHotkeyManager _hotkeys;
        private IParentingHandler<TParent, TChild> _parenting;

        /// <summary>
        /// Called once in Awake, before any command is registered.
        /// </summary>
        protected abstract IParentingHandler<TParent, TChild> GetParentingMode();
        
        protected virtual void Awake()
        {
            _parenting = GetParentingMode();
            // Looked up before RegisterCommand, which reads its Id.
            _view = GetComponentInParent<EditorView>();
            _hierarchy = GetComponent<VirtualizingTreeView>();
            RegisterCommand("Home", Home, KeyCode.Home);
            RegisterCommand("Expand", Expand, KeyCode.RightArrow);
            RegisterCommand("Collapse", Collapse, KeyCode.LeftArrow);
            RegisterCommand("ExpandAll",ExpandAll,KeyCode.RightArrow, HotkeyFlags.Alt);
        }

        public void Home()
        {
            var item = GetSelected(); //target

            var parent = _parenting.GetParent(item); //target parent
            // Climbs GetParent until it returns null, so the top-most ancestor is selected and
            // scrolled into view; a selected root stays selected.
            while (parent != null)
            {
                item = parent;
                parent = _parenting.GetParent(parent);
            }

            _hierarchy.SelectedItem = item;
            _hierarchy.ScrollIntoView(item);
        }
        
        public void Expand()
        {
            TParent children;
            // Acts only with exactly one selected item of the parent type.
            if (_hierarchy.SelectedItemsCount is 1 && _hierarchy.SelectedItem is TParent selectedItem)
                children = selectedItem;
            else return;
            
            // For a group, the first press expands it and a second press moves the selection to
            // its first child.
            if (IsGroup(children))
            {
                if (!_hierarchy.IsExpanded(children)) 
                    _hierarchy.Expand(children);
                else _hierarchy.SelectedItem = _parenting.ElementAt(children, 0);
                return;
            }

            var firstGroup = Enumerable.Range(0, _parenting.GetLength(children))
                .Select(index => _parenting.ElementAt(children, index))
                .FirstOrDefault(IsGroup);
            if (firstGroup != null) 
                _hierarchy.SelectedItem = firstGroup;
        }
        
        public void ExpandAll()
        {
            // Needs exactly one selected item with at least one child.
            if (_hierarchy.SelectedItemsCount is not 1 || !IsGroup(_hierarchy.SelectedItem))
                return;
            Internal_ExpandAll((TChild) _hierarchy.SelectedItem);
        }
        
        public void Collapse()
        {
            if (_hierarchy.SelectedItemsCount != 1) return;
            if (_hierarchy.SelectedItem is TParent parent)
            {
                // An expanded group collapses; a collapsed or empty group, like a plain child
                // item, moves the selection to its parent.
                if (IsGroup(parent) && _hierarchy.IsExpanded(parent))
                    _hierarchy.Collapse(parent);
                else _hierarchy.SelectedItem = _parenting.GetParent(GetSelected());
            }
            else _hierarchy.SelectedItem = _parenting.GetParent(GetSelected());
        }

        private TChild GetSelected() => (TChild) _hierarchy.SelectedItem;

        /// <summary>
        /// Depth-first: expands every parent-type node, including ones with zero children, then
        /// recurses into each child.
        /// </summary>
        private void Internal_ExpandAll(TChild item)
        {
            if(item is TParent parent)
            {
                _hierarchy.Expand(parent);    
                var count = _parenting.GetLength(parent);
                for (var i = 0; i < count; i++) 
                    Internal_ExpandAll(_parenting.ElementAt(parent, i));
            }
        }

        /// <summary>
        /// A group is a parent-type item with at least one child; empty parents do not count.
        /// </summary>
        private bool IsGroup(object hierarchyItem) =>
            hierarchyItem is TParent parent && _parenting.GetLength(parent) > 0;
        
        private void RegisterCommand(string id, System.Action action, KeyCode key, HotkeyFlags flags = HotkeyFlags.None)
        {
            // IsVisible false hides the command from listings; each command is tagged with the
            // view's Id.
            var command = new SystemCommand(new InputSequence(flags, key), _view.Id, id, action: action)
            {
                IsVisible = false
            };
            _hotkeys.RegisterCommand(command);
        }
    }
}
