/*
 * Drives an editor inspector panel that lists the components of the selected objects and lets the
 * user rename, add, remove and paste them. Each time the scene or timeline selection changes, the
 * list is cleared, a shared name field is shown, and one drawer is built for each component type
 * found on every selected object. Drawers come from a pool and go back to it when the list is
 * cleared or one entry is removed. Add, remove and paste are registered with the undo manager as
 * pairs of local redo and undo functions. Component handlers get before and after hooks around
 * each add and remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ELNERA.BaseUnity;
using ELNERA.XRSerializer;
using ELNERA.XRProjBase;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Zenject;

namespace ELNERA.XRProj
{
	public class InspectorView : SceneEditorView
	{
		[SerializeField]
		private InteractableUIGroup _contentGroup;
		
		[SerializeField]
		private ComponentDrawerPool _componentDrawerPool;
		public InspectorList InspectorList;
		[SerializeField]
		private TextPropertyDrawer _nameDrawer;
		public UnityEngine.UI.Button AddComponentButton;
		public XRProj.AddComponent.AddComponentList AddComponentList;

		[Inject]
		private IUndoManager _undo;
		
		[Inject]
		private IComponentHandlerService _handlerService;

		[Inject]
		private EditorSceneManager _sceneManager;
		
		public override string Id { get; } = "Inspector";

		/// <summary>
		/// Only scene selections set this field, so add, remove and the component list always act
		/// on the last scene selection, even while timeline items are shown.
		/// </summary>
		private IReadOnlyList<Transform> _currentSelection;
		
		protected override void Awake()
		{
			base.Awake();
			AddComponentButton.interactable = false;
			AddComponentButton.onClick.AddListener(ShowComponentList);
			AddComponentList.OnButtonClick.AddListener(Internal_AddComponent);
			InspectorList.OnTryRemoveComponent.AddListener(Internal_RemoveComponent);
			InspectorList.OnPasteComponent.AddListener(Internal_PasteComponent);
			
			EventSystem.AddListener<TimelineSelectionChanged>(e => { SetInspector(e.selectedItems); });

			// The name property reads and writes the Unity object name of each inspected
			// component, so one text field can rename every selected object.
			_textProperty = new TextProperty("Name", GetObjectName, SetObjectName)
			{
				Multiline = false,
				WatchChanges = true,
				UseLocalization = false,
			};
			
			_nameDrawer.LoadProperty(_textProperty);
			_nameDrawer.gameObject.SetActive(false);
		}

		private string GetObjectName(object instance) => ((Component)instance).name;

		private void SetObjectName(object instance, object newName) => ((Component)instance).name = (string)newName;

		private void SetInspector(IReadOnlyList<TimelineNode> selection)
		{
			PrepareInspector<TimelineNode>(selection, false);
		}

		public override void SelectionChanged(IReadOnlyList<Transform> selection)
		{
			_currentSelection = selection;
			base.SelectionChanged(selection);
			PrepareInspector<MonoBehaviour>(selection);
		}

		private TextProperty _textProperty;
		
		private void PrepareInspector<TBehaviour>(IEnumerable<Component> selection, bool addComponentEnabled = true)
			where TBehaviour : MonoBehaviour
		{
			var selectionList = selection.ToList();
			ClearInspector();
			// Adding is offered only when exactly one object is selected. Timeline selections pass
			// false, so the button stays disabled for them.
			AddComponentButton.interactable = addComponentEnabled && selectionList.Count == 1;

			if (selectionList.Count > 0)
			{
				var names = new[] { selectionList.Cast<object>().ToArray() };
				_nameDrawer.OnActivate(names.SelectMany(t => t).ToArray());
				_nameDrawer.gameObject.SetActive(true);
				
				// Candidate types come from the first object only. Each type becomes a group with
				// one component per selected object, and a group is kept only if every object has
				// that type. For example, if the first object has A and B and the second has only
				// A, just A gets a drawer.
				var componentTypes = selectionList[0].GetComponents<TBehaviour>().Select(m => m.GetType()).ToArray();
				var componentGroups = componentTypes
							 .Select(type => selectionList.Select(target => target.GetComponent(type)).ToArray())
							 .Where(comps => comps.All(c => c != null));
				
				foreach (var comp in componentGroups.ToArray())
				{
					AddArrayInspector(comp.Cast<object>().ToArray());
				}

				_contentGroup.SetEnabled(true);
			}
			else _nameDrawer.gameObject.SetActive(false);
		}
		
		public void ShowComponentList()
		{
			// Offers the components that can be added to the first selected object. Nothing
			// happens when there is no selection.
			if (_currentSelection.IsNullOrEmpty()) return;

			var components = InspectorViewUtility.GetAllComponentsAsData(_currentSelection[0]);
			
			foreach (var component in components)
			{
				AddComponentList.AddItem(component.ComponentName, component);
			}
		}
		
		public void HideComponentList()
		{
			AddComponentList.Clear();
		}
		
		private void Internal_AddComponent(AddComponent.AddComponentItem addComponentItem)
		{
			if (_currentSelection.IsNullOrEmpty()) return;
			HideComponentList();
			Add(addComponentItem.Data.ComponentType, _currentSelection[0]);
		}
		
		private void Internal_PasteComponent(InspectorItem item)
		{
			var components = InspectorViewUtility.GetTargets(item);
			
			using var scope = _undo.BeginGroupScope();
			
			for (int i = 0; i < components.Length; i++)
			{
				// Each pass captures its own component, old data and last flag, so the redo and
				// undo functions keep the values for their own component.
				int index = i;
				var last = index == components.Length - 1;
				var component = components[index];
				// The current state is captured before anything is pasted, so undo can restore it.
				var oldData = CopyComponentUtility.Serialize(component);
				var newData = CopyComponentUtility.CopiedComponent;

				_undo.AddCommand(Redo, Undo, true);
				
				void Redo()
				{
					Deserialize(newData);
				}
				
				void Undo()
				{
					Deserialize(oldData);
				}
				
				void Deserialize(SerializedComponentData data)
				{
					CopyComponentUtility.Deserialize(component, data, _sceneManager.ActiveScene);

					// Only the last component's redo or undo re-inits the item's data with the
					// whole array, so the drawer refreshes once after all targets are updated.
					if (last)
					{
						item.Data.Init(components);
					}
				}
			}
		}
		
		private void Internal_RemoveComponent(InspectorItem item)
		{
			if (_currentSelection.IsNullOrEmpty()) return;
			if (!InspectorViewUtility.CanRemoveComponent(item)) return;
			Remove(item.Id, _currentSelection);
		}
		
		private void Add(Type componentType, Transform targetTransform)
		{
			
			var handler = _handlerService.GetHandler(componentType);
			
			_undo.AddCommand(Redo, Undo, true);
			
			void Redo()
			{
				handler?.BeforeAdd(componentType, targetTransform);
			
				var component = targetTransform.AddComponent(componentType);
				// Calls the component's Reset method if it has one, so a new component starts from
				// its default values.
				component.SendMessage("Reset", SendMessageOptions.DontRequireReceiver);
				
				handler?.AfterAdd(component);
				
				AddArrayInspector(new object[]{ component });
			}
			
			void Undo()
			{
				// Looks up the component by type, so the first component of that type on the
				// object is the one removed.
				var component = targetTransform.GetComponent(componentType);

				handler?.BeforeRemove(component);
				
				Destroy(component);
				
				handler?.AfterRemove(componentType, targetTransform);
				
				RemoveInspector(componentType);
			}
		}
		
		private void Remove(Type componentType, IReadOnlyList<Transform> selection)
		{
			// Both functions share this array. Redo fills it before each component is destroyed,
			// and Undo reads it to restore those values, so Undo depends on Redo having run first.
			var propertyMap = new PropertyMap[selection.Count];
				
			var handler = _handlerService.GetHandler(componentType);
				
			_undo.AddCommand(Redo, Undo, true);
				
			void Redo()
			{
				for (int i = 0; i < selection.Count; i++)
				{
					var component = selection[i].GetComponent(componentType);

					handler?.BeforeRemove(component);

					propertyMap[i] = XRPropertiesSerializer.CollectProperties(component);

					component.SendMessage("OnRemoveComponent", SendMessageOptions.DontRequireReceiver);

					Destroy(component);

					handler?.AfterRemove(componentType, selection[i]);
				}
					
				RemoveInspector(componentType);
			}
				
			void Undo()
			{
				var components = new object[selection.Count];

				for (int i = 0; i < selection.Count; i++)
				{
					handler?.BeforeAdd(componentType, selection[i]);

					var component = selection[i].AddComponent(componentType);

					components[i] = component;

					XRPropertiesDeserializer.ApplyProperties(component, propertyMap[i]);

					handler?.AfterAdd(component);
				}

				AddArrayInspector(components);
			}
		}

		private void ClearInspector()
		{
			// Each drawer goes back to the pool before the list is emptied.
			InspectorList.IndexedForEach((item, index) =>
			{
				if (item.Data != null)
				{
					_componentDrawerPool.Dispose(item.Data);
				}
			});

			InspectorList.Clear();
		}
		
		private bool AddArrayInspector(object[] instances)
		{
			// Returns false, and adds nothing, when the pool has no drawer for these instances.
			if (!_componentDrawerPool.TryGetInspectorForArray(instances, out var drawer)) return false;

			var drawerAsInspector = (ObjectInspector)drawer;

			// When several instances are selected but the drawer cannot edit more than one, a
			// placeholder is shown and the drawer goes straight back to the pool.
			if (instances.Length == 1 || drawerAsInspector.SupportMultiple)
			{
				InspectorList.Add(drawer);
			}
			else
			{
				InspectorList.AddNotSupportedInspector(drawerAsInspector.ComponentType);
				_componentDrawerPool.Dispose(drawerAsInspector);
			}
			
			LayoutRebuilder.ForceRebuildLayoutImmediate(drawer.Transform);

			return true;
		}

		private void RemoveInspector(Type componentType)
		{
			// Removes only the first entry for the type, and does nothing if no entry matches.
			var item = InspectorList.FirstOrDefault(i => i.Info.Data.ComponentType == componentType);

			if (item != null)
			{
				InspectorList.RemoveItem(item.Id);
				
				if (item.Data != null)
				{
					_componentDrawerPool.Dispose(item.Data);
				}
			}
		}
	}
}
