/*
 * Finds, by reflection, the events on a GameObject's components that take no argument or one
 * argument, and subscribes a plain parameterless callback to one of them. It covers C# events
 * typed exactly Action or Action<T>, and fields holding a UnityEvent or a one-argument event with
 * AddListener(UnityAction<T>). Internal_GetEvents gathers the events and fields, drops name
 * clashes and turns the survivors into EventMeta records. BindEvent finds the named record again,
 * adds the callback (wrapped in a CallbackProxy when the event carries an argument) and returns an
 * action that removes that same delegate. UnityEventReference stores a GameObject and an
 * EventData, fills its inspector dropdown from the same lookup, and keeps the unbind action from
 * its last Bind for Unbind.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;
using Sirenix.OdinInspector;
using Sirenix.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace ELNERA.BD.VR
{
	public static class EventUtil
	{
		/// <summary>
		/// BindingFlags.Default is zero and adds nothing, so static members are never found.
		/// </summary>
		private const BindingFlags BIND_FLAGS = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Default;

		/// <summary>
		/// The names of all components are merged into one array, so nothing records which
		/// component a name came from.
		/// </summary>
		public static string[] GetBindableEventsStrings(GameObject gameObject)
		{
			return gameObject.GetComponents<Component>().SelectMany(GetBindableEventsStrings).ToArray();
		}

		public static string[] GetBindableEventsStrings(object instance)
		{
			return Internal_GetEvents(instance.GetType()).Select(info => info.Name).ToArray();
		}

		public static EventMeta[] GetBindableEvents(object instance)
		{
			return Internal_GetEvents(instance.GetType()).ToArray();
		}

		/// <summary>
		/// Yields one pair per component, including components with an empty array.
		/// </summary>
		public static IEnumerable<KeyValuePair<Type, EventMeta[]>> GetBindableEventsMapTypes(GameObject gameObject)
		{
			foreach (Component component in gameObject.GetComponents<Component>())
			{
				Type type = component.GetType();
				EventMeta[] bindableEvents = GetBindableEvents(component);
				yield return new KeyValuePair<Type, EventMeta[]>(type, bindableEvents);
			}
		}

		public static Action BindEvent(GameObject obj, EventData eventData, Action callback)
		{
			// The string is the assembly-qualified name written by the dropdown, which lets
			// Type.GetType resolve types from any loaded assembly.
			Type componentType = Type.GetType(eventData.componentTypeString);
			// GetComponent returns the first component of that type, so only that one is bound.
			return BindEvent(obj.GetComponent(componentType), eventData.eventName, callback);
		}

		public static Action BindEvent(object instance, string eventName, Action callback)
		{
			// Single throws if no member has this name; name clashes were already removed, so
			// there is never more than one match.
			EventMeta meta = Internal_GetEvents(instance.GetType()).Single(m => m.Name == eventName);

			// Redirects to un action
			void RedirectUnbind(EventInfo info) => info.GetRemoveMethod(true).Invoke(instance, new object[] { callback });

			switch (meta.MemberInfo)
			{
				// Handle Events C#
				case EventInfo info:
				{
					if (meta.ParamType == null)
					{
						// A parameterless event takes the callback itself, and removing that same
						// delegate unsubscribes it.
						info.GetAddMethod(true).Invoke(instance, new object[] { callback });
						return () => RedirectUnbind(info);

					}

					// An Action<T> event cannot take a parameterless Action. Closing the proxy's
					// generic Invoke over ParamType builds a matching delegate: for Action<int>,
					// Invoke<int> gives an Action<int> that ignores its argument.
					var proxy = new CallbackProxy(callback);
					Type actionType = typeof(Action<>).MakeGenericType(meta.ParamType);
					var invokeMethod = typeof(CallbackProxy)
						.GetMethod(nameof(CallbackProxy.Invoke), BindingFlags.Instance | BindingFlags.Public)
						.MakeGenericMethod(meta.ParamType);


					var del = Delegate.CreateDelegate(actionType, proxy, invokeMethod);
					info.GetAddMethod(true).Invoke(instance, new object[] { del });
					// The closure keeps this exact delegate instance, because the remove accessor
					// only matches the instance that was added.
					return () => info.GetRemoveMethod(true).Invoke(instance, new object[] { del });
				}

				// Handle Events Unity
				case FieldInfo field:
				{

					// The event object is read once here, so the unbind lambda removes the
					// listener from the same object it was added to.
					object eventFieldInstance = field.GetValue(instance);

					if (meta.ParamType == null)
					{

						// RemoveListener matches by delegate, so the same wrapper is kept for the
						// unbind lambda.
						var unityCallback = new UnityAction(callback.Invoke);

						MethodInfo method = typeof(UnityEvent).GetMethod(nameof(UnityEvent.AddListener));
						method.Invoke(eventFieldInstance, new object[] { unityCallback });

						return () =>
						{
							MethodInfo method = typeof(UnityEvent).GetMethod(nameof(UnityEvent.RemoveListener));
							method.Invoke(eventFieldInstance, new object[] { unityCallback });
						};
					}
					else
					{
						var proxy = new CallbackProxy(callback);
						// UnityEvent<T>.AddListener takes UnityAction<T> rather than Action<T>, so
						// this delegate type is used instead.
						Type actionType = typeof(UnityAction<>).MakeGenericType(meta.ParamType);
						var invokeMethod = typeof(CallbackProxy)
							.GetMethod(nameof(CallbackProxy.Invoke), BindingFlags.Instance | BindingFlags.Public)
							.MakeGenericMethod(meta.ParamType);

						var del = Delegate.CreateDelegate(actionType, proxy, invokeMethod);

						// The listener methods are read from the closed UnityEvent<T>; nameof only
						// supplies the method name.
						Type eventType = typeof(UnityEvent<>).MakeGenericType(meta.ParamType);

						MethodInfo method = eventType.GetMethod(nameof(UnityEvent.AddListener));
						method.Invoke(eventFieldInstance, new object[] { del });

						return () =>
						{
							MethodInfo invokeMethod = eventType.GetMethod(nameof(UnityEvent.RemoveListener));
							invokeMethod.Invoke(eventFieldInstance, new object[] { del });
						};
					}
				}
			}

			// Discovery only produces events and fields, so this line is reached only if an
			// EventMeta holds some other kind of member.
			throw new NotSupportedException();
		}

		/// <summary>
		/// Adapts a parameterless callback to any one-argument delegate signature by ignoring the
		/// argument.
		/// </summary>
		class CallbackProxy
		{
			private Action _onInvoked;

			public CallbackProxy(Action onInvoked)
			{
				_onInvoked = onInvoked;
			}

			public void Invoke<T>(T data)
			{
				_onInvoked?.Invoke();
			}
		}

		private static IEnumerable<EventMeta> Internal_GetEvents(Type rootType)
		{
			EventInfo[] eventInfos = rootType.GetEvents(BIND_FLAGS);
			// Private fields declared on a base type are not returned by GetFields on a derived
			// type, so fields are collected type by type.
			IEnumerable<MemberInfo> fieldInfos = rootType.GetBaseClasses(true).SelectMany(type => type.GetFields(BIND_FLAGS));

			// Events come first, so when an event and a field share a name, Distinct keeps the
			// event.
			IEnumerable<MemberInfo> combined = eventInfos
				.Concat(fieldInfos)
				.Distinct(new MemberInfoComparerByName());

			foreach (MemberInfo info in combined)
			{
				if (Internal_FilterIsBindableEvent(info, out var meta))
				{
					yield return meta;
				}
			}
		}

		/// <summary>
		/// Two members count as equal when their names match, whatever their kind or declaring
		/// type.
		/// </summary>
		private class MemberInfoComparerByName : IEqualityComparer<MemberInfo>
		{
			public bool Equals(MemberInfo x, MemberInfo y)
			{
				if (ReferenceEquals(x, y))
				{
					return true;
				}
				if (x is null || y is null)
				{
					return false;
				}
				return x.Name == y.Name;
			}

			public int GetHashCode(MemberInfo info)
			{
				return info.Name.GetHashCode();
			}
		}

		private static bool Internal_FilterIsBindableEvent(MemberInfo info, out EventMeta meta)
		{
			switch (info)
			{
				case EventInfo eventInfo:
					return Internal_IsCSharpBindableEvent(eventInfo, out meta);

				case FieldInfo fieldInfo:
					return Internal_IsUnityBindableEvent(fieldInfo, out meta);

				default:
					meta = default;
					return false;
			}
		}

		private static bool Internal_IsCSharpBindableEvent(EventInfo info, out EventMeta meta)
		{
			if (info.EventHandlerType == typeof(Action))
			{
				meta = new EventMeta(info.Name, null, info);
				return true;
			}

			ParameterInfo[] parms = info.EventHandlerType.GetMethod("Invoke").GetParameters();
			if (parms.Length == 1)
			{
				Type actionType = typeof(Action<>).MakeGenericType(parms[0].ParameterType);
				// Only the exact Action<T> type is accepted; a custom delegate with the same
				// single parameter is a different type and is rejected.
				if (actionType == info.EventHandlerType)
				{
					meta = new EventMeta(info.Name, parms[0].ParameterType, info);
					return true;
				}
			}

			meta = default;
			return false;
		}

		private static bool Internal_IsUnityBindableEvent(FieldInfo info, out EventMeta meta)
		{
			// Any field whose type is UnityEvent or derives from it counts as a parameterless
			// event.
			if (typeof(UnityEvent).IsAssignableFrom(info.FieldType))
			{
				meta = new EventMeta(info.Name, null, info);
				return true;
			}

			MethodInfo invokeMethod = info.FieldType.GetMethod("Invoke");
			MethodInfo addListenerMethod = info.FieldType.GetMethod("AddListener");

			// Most field types have no Invoke or AddListener method, so they are rejected here.
			if (invokeMethod == null || addListenerMethod == null)
			{
				meta = default;
				return false;
			}

			ParameterInfo[] parameters = invokeMethod.GetParameters();
			if (parameters.Length == 1)
			{
				Type actionType = typeof(UnityAction<>).MakeGenericType(parameters[0].ParameterType);
				// For example, UnityEvent<float> has Invoke(float) and
				// AddListener(UnityAction<float>), so the types match and ParamType becomes float.
				Type actionPameter = addListenerMethod.GetParameters()[0].ParameterType;
				if (actionType == actionPameter)
				{
					meta = new EventMeta(info.Name, parameters[0].ParameterType, info);
					return true;
				}
			}

			meta = default;
			return false;
		}
	}

	public readonly struct EventMeta
	{
		public readonly string Name;

		[CanBeNull]
		public readonly Type ParamType;
		public readonly MemberInfo MemberInfo;

		public EventMeta(string name, [CanBeNull] Type paramType, MemberInfo memberInfo)
		{
			Name = name;
			ParamType = paramType;
			MemberInfo = memberInfo;
		}
	}


	[Serializable]
	public struct EventData
	{
		[HideInInspector] public string displayValue;
		public string componentTypeString;
		public string eventName;

		public bool IsValid()
		{
			if (string.IsNullOrEmpty(componentTypeString) || string.IsNullOrEmpty(eventName))
			{
				return false;
			}

			// Checks only that the type resolves, not that the event still exists on it.
			if (Type.GetType(componentTypeString) == null)
			{
				return false;
			}

			return true;
		}
	}

	[Serializable]
	public class UnityEventReference
	{
		[SerializeField]
		private GameObject _obj = default;

		/// <summary>
		/// The dropdown calls Editor_GetEventNames by name, and the chosen item's EventData is
		/// stored here.
		/// </summary>
		[SerializeField, ValueDropdown("Editor_GetEventNames")]
		private EventData _eventData = default;

		public GameObject Obj
		{
			get => _obj;
			set => _obj = value;
		}

		private Action _unbindAction;

		public void Bind(Action callback)
		{
			Debug.Log($"Binding {Obj.name} - {_eventData.displayValue}");
			// Each Bind replaces the stored unbind action with the one for this subscription.
			_unbindAction = EventUtil.BindEvent(_obj, _eventData, callback);
		}

		public void Unbind()
		{
			Debug.Log($"Unbinding {Obj.name} - {_eventData.displayValue}");
			// The stored action is not cleared, so calling Unbind again runs the same removal
			// again.
			_unbindAction?.Invoke();
		}

		private IEnumerable<ValueDropdownItem> Editor_GetEventNames()
		{
			if (_obj == null)
			{
				yield break;
			}

			foreach (KeyValuePair<Type, EventMeta[]> pair in EventUtil.GetBindableEventsMapTypes(_obj))
			{
				foreach (var eventMeta in pair.Value)
				{
					// Produces labels such as "Button/onClick", or "Slider/onValueChanged
					// (Single)" for an event with an argument.
					string displayValue = pair.Key.Name + "/" + eventMeta.Name;
					if (eventMeta.ParamType != null)
					{
						displayValue += " (" + eventMeta.ParamType.Name + ")";
					}

					var data = new EventData
					{
						displayValue = displayValue,
						eventName = eventMeta.Name,
						componentTypeString = pair.Key.AssemblyQualifiedName
					};

					yield return new ValueDropdownItem(displayValue, data);
				}
			}
		}
	}
}
