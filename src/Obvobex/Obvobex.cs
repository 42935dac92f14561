using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

internal delegate void ObjectAction(object obj);

namespace Obvobex 
{

	/// <summary>
	/// Events are casted custom delegate without return
	/// </summary>
	/// <param name="obj">Custom parameters need casting.</param>
	public delegate void DelegateCustom(object obj);

	/// <summary>
	/// Events are casted with parameters need casting
	/// </summary>
	public delegate object DynamicMethodDelegate(object target, object[] args);
    
    /// <summary>
    /// Events are casted native delegate without prameters
    /// </summary>
    public delegate void ObvobexDelegateNull();

    /// <summary>
    /// Obvobex is A simple event/message system, 
    /// which use native called function to invoke its methods. 
    /// It also supporting type filter and run-time priority change.
    /// </summary>
    public static class Manager 
	{
		#region Static Field

		public static DelegateCustom debugBeforeInvoke;
		public static DelegateCustom debugAfterInvoke;

		/// <summary>
		/// Counts event names, not handlers.
		/// </summary>
		private static int __totalEvents;
		/// <summary>
		/// Holds the comparand for MatchTarget. It must be set just before each Find or FindIndex,
		/// and it is read only while the dictionary lock is held.
		/// </summary>
		private static object __tempObj = null;

		private static Dictionary<string, List<ComponentEntry>> __allEventsDic = 
			                                          new Dictionary<string, List<ComponentEntry>>();

		public static bool disableWarnings = false;
		private static bool __isDebugMode = false;
		private static List<Type> __temporaryTypeList = new List<Type>();

		private static List<string> __notAllowedEvents = new List<string>();
		private static Hashtable myHashTable = new Hashtable();

        /// <summary>
        /// Total events currently in the system.
        /// </summary>
        public static int totalEventsCount { get { return __totalEvents; } }

		private static void SetAllEventsCount(int count)
		{
			__totalEvents = count;
		}

		#endregion

		#region Debug Mode Management

		/// <summary>
		/// Callback called before and after a method executes, so that you could record it to help debuging.
		/// </summary>
		/// <param name="_debugBeforeInvoke">_debugBeforeInvoke.</param>
		/// <param name="_debugAfterInvoke">_debugAfterInvoke.</param>
		public static void SetDebugModeOn(DelegateCustom _debugBeforeInvoke, 
			DelegateCustom _debugAfterInvoke)
		{
			// Passing null hooks leaves debug mode on with no hook calls, because the invoke
			// handlers check for null.
			__isDebugMode = true;
			debugBeforeInvoke = _debugBeforeInvoke;
			debugAfterInvoke = _debugAfterInvoke;
		}

        /// <summary>
        /// Turn off debug mode, it usually happen on production instead development.
        /// </summary>
		public static void SetDebugModeOff()
		{
			__isDebugMode = false;
			debugBeforeInvoke = null;
			debugAfterInvoke = null;
		}

		#endregion

        /// <summary>
        /// This function including a bit of auto-correct in the sense that we look 
        /// for whether the new event and that member object was added before
        /// and if true we just replace the invoke functionFp and move on
        /// so we avoid adding multiple event or function giving us duplicate 
        /// event response on a single event like click event for example.
        /// </summary>
        /// <param name="obj">Target object.</param>
        /// <param name="priority">Priority.</param>
        /// <param name="userDelegate">Handler delegate.</param>
        private static void __RegisterEvent(object obj, int priority, 
			DelegateCustom userDelegate)
		{
			// The event name is the delegate's method name. Delegates whose methods share a name
			// register under the same event, whatever class they belong to.
			string __nameFp = userDelegate.Method.Name;
			// Priorities are stored negated so that an ascending sort puts the largest caller
			// priority first. For example, priorities 10 and 3 are stored as -10 and -3, the sort
			// puts -10 first, and the priority 10 handler runs first. In unchecked arithmetic
			// int.MinValue negates to itself, so it sorts ahead of everything.
			priority = -1 * priority;
			List<ComponentEntry> eventList = null;
			if (__allEventsDic.ContainsKey(__nameFp))
			{
				eventList = __allEventsDic[__nameFp];
				__tempObj = obj;
				// Within one event the target component is the key. If the component is already
				// listed, nothing changes: the priority and delegate from its first registration
				// stay.
				if (eventList.Find(MatchTarget) == null)
				{
					// List.Sort is not stable, so handlers with equal priority may change their
					// relative order each time this list is re-sorted.
					eventList.Add(new ComponentEntry(obj, priority, __nameFp, userDelegate));
					//快速排序，按优先级的升序来排  数值越小则优先级越高
					eventList.Sort(CompareFp);
					__allEventsDic[__nameFp] = eventList;
				}
			}
			else
			{
				eventList = new List<ComponentEntry>();
				eventList.Add(new ComponentEntry(obj, priority, __nameFp, userDelegate));
				__allEventsDic.Add(__nameFp, eventList);
				// The counter tracks distinct event names. It goes up only when a name gets its
				// first list and goes down only in UnregisterEvent.
				SetAllEventsCount(totalEventsCount + 1);
			}
        }

        private static void __RegisterEvent(object obj, int priority,
            Delegate userDelegate)
        {
            string __nameFp = userDelegate.Method.Name;
            priority = -1 * priority;
            List<ComponentEntry> eventList = null;
            if (__allEventsDic.ContainsKey(__nameFp))
            {
                eventList = __allEventsDic[__nameFp];
                __tempObj = obj;
                if (eventList.Find(MatchTarget) == null)
                {
                    eventList.Add(new ComponentEntry(obj, priority, __nameFp, userDelegate));
                    //快速排序，按优先级的升序来排  数值越小则优先级越高
                    eventList.Sort(CompareFp);
                    __allEventsDic[__nameFp] = eventList;
                }
            }
            else
            {
                eventList = new List<ComponentEntry>();
                eventList.Add(new ComponentEntry(obj, priority, __nameFp, userDelegate));
                __allEventsDic.Add(__nameFp, eventList);
                SetAllEventsCount(totalEventsCount + 1);
            }
        }

        private static void __RegisterEvent(object obj, int priority, 
            ObvobexDelegateNull userDelegate)
        {
            string __nameFp = userDelegate.Method.Name;
            priority = -1 * priority;
            List<ComponentEntry> eventList = null;
            if (__allEventsDic.ContainsKey(__nameFp))
            {
                eventList = __allEventsDic[__nameFp];
                __tempObj = obj;
                if (eventList.Find(MatchTarget) == null)
                {
                    // The true argument marks a no-parameter handler. The string overload uses the
                    // same marking when the reflected method has zero parameters.
                    eventList.Add(new ComponentEntry(obj, priority, __nameFp, true));
                    //快速排序，按优先级的升序来排  数值越小则优先级越高
                    eventList.Sort(CompareFp);
                    __allEventsDic[__nameFp] = eventList;
                }
            }
            else
            {
                eventList = new List<ComponentEntry>();
                eventList.Add(new ComponentEntry(obj, priority, __nameFp, true));
                __allEventsDic.Add(__nameFp, eventList);
                SetAllEventsCount(totalEventsCount + 1);
            }
        }

        /// <summary>
        /// Register a object and its functions to the Manager.
        /// </summary>
        /// <param name="component">Target component.</param>
        /// <param name="priority">the larger this value is, the more priority it has.</param>
        /// <param name="userDelegate">Native Method, for better performance.</param>
        public static void RegisterComponent(object component, int priority, 
			params Delegate[] userDelegate)
		{
			// Registration and firing all lock the same dictionary, so they run one at a time
			// across threads. Handlers run while the lock is held. The lock is reentrant, so a
			// handler on the same thread can call back into Manager, and any change it makes to
			// this event's list happens while the firing loop is walking it.
			lock (__allEventsDic)
			{
				for (int x=userDelegate.Length, i=0; i<x; i++)
					__RegisterEvent(component, priority, userDelegate[i]);
			}
		}

        public static void RegisterComponent(object component, int priority, 
            params DelegateCustom[] customDelegate)
        {
            lock(__allEventsDic)
            {
                for (int x=customDelegate.Length, i = 0; i < x; i++)
                    __RegisterEvent(component, priority, customDelegate[i]);
            }
        }

        public static void RegisterComponent(object component, int priority,
            params ObvobexDelegateNull[] customDelegate)
        {
            lock(__allEventsDic)
            {
                for (int x=customDelegate.Length, i = 0; i < x; i++)
                    __RegisterEvent(component, priority, customDelegate[i]);
            }
        }

        /// <summary>
        /// Register a object and its functions to the Manager.
        /// </summary>
        /// <param name="component">Target component.</param>
        /// <param name="priority">the larger this value is, the more priority it has.</param>
        /// <param name="eventsName">Reflection method and slow but simple, not need manual register.</param>
        public static void RegisterComponent(object component, int priority, params string[] eventsName)
		{
			lock (__allEventsDic)
			{
				int count = eventsName.Length;
				priority = -1 * priority;
				List<ComponentEntry> eventList = null;
				for (int i = 0; i < count; i++)
				{
					string nameFp = eventsName[i];
					MethodInfo method = null;
					try
					{
						// GetMethod throws when the name matches several overloads. The catch path
						// then resolves the overload by hand.
						method = component.GetType().GetMethod(nameFp, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.Static);
					}
					catch 
					{
						var methods = component.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
						if (methods == null)
						{
							Debug.Log(Strings.MethodNotRegistered + nameFp);
							continue;
						}
						else 
						{
							var methodCount = methods.Length;
							bool foundNoParameterOverload = false;
							ParameterInfo objectParameter = null;
							for (int j = 0; j < methodCount; j++)
							{
								MethodInfo candidate = methods[j];
								if (candidate.Name == nameFp)
								{
									var parameters = candidate.GetParameters();
									var parameterCount = parameters.Length;
									// A zero-parameter overload wins and ends the search.
									// Otherwise the last overload taking a single object parameter
									// is kept.
									if (parameterCount == 0)
									{
										method = candidate;
										foundNoParameterOverload = true;
										break;
									}
									if (parameterCount == 1 && parameters[0].ParameterType == typeof(object))
									{
										method = candidate;
										objectParameter = parameters[0];
									}
								}
							}

							// If neither shape was found, the whole method returns here, so the
							// names after this one are not registered.
							if (foundNoParameterOverload)
							{
								if (!disableWarnings)
									Debug.Log(Strings.MethodNotRegistered+ nameFp + Strings.NoParameterOverloadRegistered);
							}
							else if (method != null)
							{
								if (!disableWarnings)
									Debug.Log(Strings.MethodNotRegistered+ nameFp + Strings.ObjectParameterOverload + objectParameter.Name + Strings.OverloadRegistered);
							}
							else 
								return;
						}
					}

					// This covers a name with no matching method. It logs even when
					// disableWarnings is set.
					if (method == null)
					{
						Debug.Log(Strings.MethodNotRegistered + nameFp);
					}
					else 
					{
						if (__allEventsDic.ContainsKey(nameFp))
						{
							eventList = __allEventsDic[nameFp];
							__tempObj = component;
							//目标组件+事件名为唯一值  因此如果添加了相同的则不计入
							if (eventList.Find(MatchTarget) == null)
							{
								// The parameter count picks the entry kind, which decides whether
								// the handler is called with or without the value.
								if (method.GetParameters().Length == 0)
									eventList.Add(new ComponentEntry(component, priority, nameFp, true));
								else
									eventList.Add(new ComponentEntry(component, priority, nameFp));
								eventList.Sort(CompareFp);
								__allEventsDic[nameFp] = eventList;
							}
						}
						else
						{
							eventList = new List<ComponentEntry>();
							if (method.GetParameters().Length == 0)
								eventList.Add(new ComponentEntry(component, priority, nameFp, true));
							else
								eventList.Add(new ComponentEntry(component, priority, nameFp));
							__allEventsDic.Add(nameFp, eventList);
							SetAllEventsCount(totalEventsCount + 1);
						}
					}
				}
			}
		}

        /// <summary>
        /// 重置优先级   数字越大 优先级越高
        /// </summary>
        /// <param name="component"></param> 组件target
        /// <param name="priority"></param>  优先级
        /// <param name="eventsName"></param>  可变参数数组
        public static void ResetPriority(object component, int priority, params string[] eventsName)
		{
			lock (__allEventsDic)
			{
				int count = eventsName.Length;
				List<ComponentEntry> eventList = null;
				for (int i = 0; i < count; i++)
				{
					// target  fp 组合为唯一组
					//组件和函数名相同   组件存在一个事件中  才符合要求
					string nameFp = eventsName[i];
					__tempObj = component;
					if (__allEventsDic.ContainsKey(nameFp))
					{
						eventList = __allEventsDic[nameFp];
						// A component that is not registered for this name ends the whole call, so
						// the names after it keep their old priority. Names absent from the
						// dictionary are skipped.
						ComponentEntry entry = eventList.Find(MatchTarget);
						if (entry == null)
							return;
						//赋值新优先级
						entry.priority = -1 * priority;
						//重新排序
						//根据新优先级排序
						eventList.Sort(CompareFp);
						__allEventsDic[nameFp] = eventList;
					}
				}

			}
        }

		public static void UnregisterComponent(object component, params string[] eventsName)
		{
			// A null component returns before taking the lock.
			if (component == null)
				return;
			lock (__allEventsDic)
			{
				int temp = eventsName.Length;
				for (int i = 0; i < temp; i++)
				{
					string nameFp = eventsName[i];
					if (__allEventsDic.ContainsKey(nameFp))
					{
						List<ComponentEntry> eventList = __allEventsDic[nameFp];
						if (eventList != null)
						{
							__tempObj = component;
							int index = eventList.FindIndex(MatchTarget);
							if (index != -1)
							{
								// Removing the last handler leaves an empty list under the name.
								// The name still counts in totalEventsCount and still shows in
								// ShowAllEventsList.
								eventList.RemoveAt(index);
								__allEventsDic[nameFp] = eventList;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Unregister an event if it not needed anymore.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		public static void UnregisterEvent(string eventName)
		{
			lock (__allEventsDic)
			{
				if (__allEventsDic.ContainsKey(eventName))
				{
					// Drops every handler for the name at once. A block on the name is kept in the
					// blocked list.
					__allEventsDic.Remove(eventName);
					SetAllEventsCount(totalEventsCount - 1);
				}
			}
		}

		/// <summary>
		/// The hooks receive the handler's target component, not the method or event name.
		/// </summary>
		private static void beforeInvokeHandle(object target)
		{
			if (debugBeforeInvoke != null)
				debugBeforeInvoke(target);
		}

		private static void afterInvokeHandle(object target)
		{
			if (debugAfterInvoke != null)
				debugAfterInvoke(target);
		}
        /// <summary>
        /// Active Event by its name.
        /// </summary>
        /// <param name="eventName">Name of the event.</param>
        public static void Event(string eventName)
		{
			lock (__allEventsDic)
			{
				if (!checkIfAllowed(eventName))
				{
					List<ComponentEntry> eventList = __allEventsDic[eventName];
					//删除已析构的游戏对象
					bool delf = false;

					if (__isDebugMode)
					{
						//在debug 模式下  
						for (int i = 0; i < eventList.Count; i++)
						{
							// Entries whose target reads as null are removed from the list during
							// firing, instead of being invoked.
							if (eventList[i].target != null)
							{
								beforeInvokeHandle(eventList[i].target);
								eventList[i].Invoke(null);
								afterInvokeHandle(eventList[i].target);
							}
							else
							{
								eventList.RemoveAt(i--);
								delf = true;
							}
						}
					}
					else
					{
						for (int i = 0; i < eventList.Count; i++)
						{
							if (eventList[i].target != null)
								eventList[i].Invoke(null);
							else
							{
								eventList.RemoveAt(i--);
								delf = true;
							}
						}
					}
					// The list is changed in place either way. The flag only controls writing the
					// same list back into the dictionary.
					if (delf)
						__allEventsDic[eventName] = eventList;
				}
			}
        }

		/// <summary>
		/// Active Event by its event name, and exclude some components (Exclude can be list).
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="excludeComponents">Exclude components.</param>
		public static void EventExclude(string eventName, params object[] excludeComponents)
		{
			lock (__allEventsDic)
			{
				if (!checkIfAllowed(eventName))
				{
					List<ComponentEntry> eventList = __allEventsDic[eventName];
					int temptC = eventList.Count;
					bool delf = false;
					if (__isDebugMode)
					{
						for (int i = 0; i < temptC; i++)
						{
							if (eventList[i].target != null)
							{
								var temptObj = eventList[i].target;
								// InArray compares with == on object, so only the same instance is
								// excluded, never an equal copy. An empty exclude array excludes
								// nothing.
								if (!InArray(excludeComponents, temptObj))
								{
									beforeInvokeHandle(temptObj);
									eventList[i].Invoke(null);
									afterInvokeHandle(temptObj);
								}
							}
							else
							{
								eventList.RemoveAt(i--);
								temptC--;
								delf = true;
							}
						}
					}
					else
					{
						for (int i = 0; i < temptC; i++)
						{
							if (eventList[i].target != null)
							{
								var temptObj = eventList[i].target;
								if (!InArray(excludeComponents, temptObj))
									eventList[i].Invoke(null);
							}
							else
							{
								eventList.RemoveAt(i--);
								temptC--;
								delf = true;
							}
						}
					}
					if (delf)
						__allEventsDic[eventName] = eventList;
				}
			}
        }

		private static bool InArray(object[] arr, object obj)
		{
			int temp = arr.Length;
			for (int i = 0; i < temp; i++)
			{
				if (arr[i] == obj)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Active Event by all typs instances.
		/// </summary>
		/// <param name="eventName">Event name.</param>
		/// <param name="typs">Typs.</param>
		public static void Event(string eventName, params Type[] typs)
		{
			lock (__allEventsDic)
			{
				int count = typs.Length;
				// With no types given, this falls back to the unfiltered Event. The nested lock is
				// fine because Monitor locks are reentrant on the same thread.
				if (count == 0)
				{
					Event(eventName);
					return;
				}
				if (!checkIfAllowed(eventName))
				{
					Type temptTyp;
					List<ComponentEntry> eventList = __allEventsDic[eventName];

					int countList = eventList.Count;
					bool delf = false;
					if (__isDebugMode)
					{
						// The outer loop runs over the types, so handlers fire grouped by the
						// order of typs, and by priority only within each type. A type listed
						// twice fires its handlers twice.
						for (int i = 0; i < count; i++)
						{
							temptTyp = typs[i];
							for (int j = 0; j < countList; j++)
							{
								if (eventList[j].target != null)
								{
									var targetObj = eventList[j].target;
									// GetType() equality is an exact match, so instances of
									// subclasses of a listed type are not invoked.
									if (targetObj.GetType() == temptTyp)
									{
										beforeInvokeHandle(targetObj);
										eventList[j].Invoke(null);
										afterInvokeHandle(targetObj);
									}
								}
								else
								{
									eventList.RemoveAt(j--);
									countList--;
									delf = true;
								}
							}
						}
					}
					else
					{
						for (int i = 0; i < count; i++)
						{
							temptTyp = typs[i];
							for (int j = 0; j < countList; j++)
							{
								if (eventList[j].target != null)
								{
									var targetObj = eventList[j].target;
									if (targetObj.GetType() == temptTyp)
										eventList[j].Invoke(null);
								}
								else
								{
									eventList.RemoveAt(j--);
									countList--;
									delf = true;
								}
							}
						}
					}
					if (delf)
						__allEventsDic[eventName] = eventList;
				}
			}
        }

		/// <summary>
		/// Active Event by its name, and pass to the event a custom value. 
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="value">value to be transfer.</param>
		public static void EventMessage(string eventName, object value)
		{
			lock (__allEventsDic)
			{
				if (!checkIfAllowed(eventName))
				{
					List<ComponentEntry> eventList = __allEventsDic[eventName];
					int countList = eventList.Count;
					bool delf = false;

					//注意当前对value 进行强制类型转换
					if (__isDebugMode)
					{
						for (int i = 0; i < countList; i++)
						{
							if (eventList[i].target != null)
							{
								var targetObj = eventList[i].target;
								beforeInvokeHandle(targetObj);
								eventList[i].Invoke(value);
								afterInvokeHandle(targetObj);
							}
							else
							{

								eventList.RemoveAt(i--);
								countList--;
								delf = true;
							}
						}
					}
					else
					{
						for (int i = 0; i < countList; i++)
						{
							if (eventList[i].target != null)
								eventList[i].Invoke(value);
							else
							{
								eventList.RemoveAt(i--);
								countList--;
								delf = true;
							}
						}
					}
					if (delf)
						__allEventsDic[eventName] = eventList;
				}
			}
        }

		/// <summary>
		/// Active Event by its name, and pass to the event some custom values, Variable parameter support.
		/// </summary>
		public static void EventMessageCustom(string eventName, params object[] value)
		{
			lock (__allEventsDic)
			{
				if (!checkIfAllowed(eventName))
				{
					List<ComponentEntry> eventList = __allEventsDic[eventName];
					int countList = eventList.Count;
					bool delf = false;
					if (__isDebugMode)
					{
						for (int i = 0; i < countList; i++)
						{
							if (eventList[i].target != null)
							{
								var targetObj = eventList[i].target;
								beforeInvokeHandle(targetObj);
								// The params array goes to Invoke as the value, so handlers
								// receive the whole object array, not its elements.
								eventList[i].Invoke(value);
								afterInvokeHandle(targetObj);
							}
							else
							{
								eventList.RemoveAt(i--);
								countList--;
								delf = true;
							}
						}
					}
					else
					{
						for (int i = 0; i < countList; i++)
						{
							if (eventList[i].target != null)
								eventList[i].Invoke(value);
							else
							{
								eventList.RemoveAt(i--);
								countList--;
								delf = true;
							}
						}
					}
					if (delf)
						__allEventsDic[eventName] = eventList;
				}
			}
        }

		/// <summary>
		/// Active Event by its name, and pass to the event a custom value, but exclude specific components.
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="value">Value to be transfer.</param>
		/// <param name="excludeComponents">Components filter, list.</param>
		public static void EventMessageExclude(string eventName, object value, params object[] excludeComponents)
		{
			lock (__allEventsDic)
			{
				if (!checkIfAllowed(eventName))
				{
					List<ComponentEntry> eventList = __allEventsDic[eventName];
					int countList = eventList.Count;
					bool delf = false;
					if (__isDebugMode)
					{
						for (int i = 0; i < countList; i++)
						{
							if (eventList[i].target != null)
							{
								var targetObj = eventList[i].target;
								if (!InArray(excludeComponents, targetObj))
								{
									beforeInvokeHandle(targetObj);
									eventList[i].Invoke(value);
									afterInvokeHandle(targetObj);
								}
							}
							else
							{

								eventList.RemoveAt(i--);
								countList--;
								delf = true;
							}
						}
					}
					else
					{
						for (int i = 0; i < countList; i++)
						{
							if (eventList[i].target != null)
							{
								var targetObj = eventList[i].target;
								if (!InArray(excludeComponents, targetObj))
									eventList[i].Invoke(value);
							}
							else
							{
								eventList.RemoveAt(i--);
								countList--;
								delf = true;
							}
						}
					}
					if (delf)
						__allEventsDic[eventName] = eventList;
				}
			}
        }

		/// <summary>
		/// Active Event by its name, and pass to the event a custom value,except one component
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="excludeComponent">Exclude component.</param>
		/// <param name="value">Value.</param>
		public static void EventMessageExcludeCustom(string eventName, object excludeComponent, params object[] value)
		{
			lock (__allEventsDic)
			{
				if (!checkIfAllowed(eventName))
				{
					List<ComponentEntry> eventList = __allEventsDic[eventName];
					int countList = eventList.Count;
					bool delf = false;
					if (__isDebugMode)
					{
						for (int i = 0; i < countList; i++)
						{
							if (eventList[i].target != null)
							{
								var targetObj = eventList[i].target;
								// Here != on object compares references, so only the given
								// instance is skipped.
								if (targetObj != excludeComponent)
								{
									beforeInvokeHandle(targetObj);
									eventList[i].Invoke(value);
									afterInvokeHandle(targetObj);
								}
							}
							else
							{

								eventList.RemoveAt(i--);
								countList--;
								delf = true;
							}
						}
					}
					else
					{
						for (int i = 0; i < countList; i++)
						{
							if (eventList[i].target != null)
							{
								if (eventList[i].target != excludeComponent)
									eventList[i].Invoke(value);
							}
							else
							{
								eventList.RemoveAt(i--);
								countList--;
								delf = true;
							}
						}
					}
					if (delf)
						__allEventsDic[eventName] = eventList;
				}
			}
        }

		/// <summary>
		/// Active Event by its name, and pass to the event a custom value.
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="value">Value.</param>
		/// <param name="type">Type.</param>
		private static void EventMessage_One_Type(string eventName, object value, Type type)
		{
			lock (__allEventsDic)
			{
				if (!checkIfAllowed(eventName))
				{
					List<ComponentEntry> temptList = __allEventsDic[eventName];
					int temptCount = temptList.Count;
					bool delF = false;

					//注意当前对value 进行强制类型转换
					if (__isDebugMode)
					{
						for (int j = 0; j < temptCount; j++)
						{
							if (temptList[j].target != null)
							{
								var targetObj = temptList[j].target;
								beforeInvokeHandle(targetObj);
								temptList[j].Invoke(value);
								afterInvokeHandle(targetObj);
							}
							else
							{
								temptList.RemoveAt(j);
								temptCount--;
								delF = true;
							}
						}
					}
					else
					{
						for (int j = 0; j < temptCount; j++)
						{
							if (temptList[j].target != null)
								temptList[j].Invoke(value);
							else
							{
								temptList.RemoveAt(j);
								temptCount--;
								delF = true;
							}
						}
					}
					if (delF)
						__allEventsDic[eventName] = temptList;
				}
			}
        }

		/// <summary>
		/// Active Event by its name, and pass to the event a custom value,and it can work on more than one type.
		/// </summary>
		/// <param name="eventName">Name of the event.</param>
		/// <param name="value">Value.</param>
		/// <param name="typs">Typs.</param>
		public static void EventMessage(string eventName, object value, params Type[] typs)
		{
			// Unlike the other fire methods, the empty-types check here runs before the lock is
			// taken.
			int count = typs.Length;
			if (count == 0)
			{
				EventMessage(eventName, value);
				return;
			}

			lock (__allEventsDic)
			{
				if (!checkIfAllowed(eventName))
				{
					Type temptTyp;
					List<ComponentEntry> temptList = __allEventsDic[eventName];
					int temptCount = temptList.Count;
					bool delf = false;

					//注意当前对value 进行强制类型转换
					if (__isDebugMode)
					{
						for (int i = 0; i < count; i++)
						{
							temptTyp = typs[i];
							for (int j = 0; j < temptCount; j++)
							{
								if (temptList[j].target != null)
								{
									var targetObj = temptList[j].target;
									if (targetObj.GetType() == temptTyp)
									{
										beforeInvokeHandle(targetObj);
										temptList[j].Invoke(value);
										afterInvokeHandle(targetObj);
									}
								}
								else
								{
									//对应对象为null时候   删除
									temptList.RemoveAt(j--);
									temptCount--;
									delf = true;
								}
							}
						}
					}
					else
					{
						for (int i = 0; i < count; i++)
						{
							temptTyp = typs[i];
							for (int j = 0; j < temptCount; j++)
							{
								if (temptList[j].target != null)
								{
									var targetObj = temptList[j].target;
									if (targetObj.GetType() == temptTyp)
										temptList[j].Invoke(value);
								}
								else
								{
									temptList.RemoveAt(j--);
									temptCount--;
									delf = true;
								}
							}
						}
					}
					if (delf)
						__allEventsDic[eventName] = temptList;
				}
			}
		}

		/// <summary>
		/// Block events from activing by add them to the not allowed event list.
		/// </summary>
		/// <param name="events">Events.</param>
		public static void BlockEvents(params string[] events)
		{
			lock (__allEventsDic)
			{
				int temp = events.Length;
				for (int i = 0; i < temp; i++)
				{
					string name = events[i];
					// A block is stored by name only. It works for names not yet registered, and it
					// survives UnregisterEvent, until UnBlockEvents removes it.
					if (!__notAllowedEvents.Contains(name))
						__notAllowedEvents.Add(name);
				}
			}
		}

		/// <summary>
		/// Unblock events and allow them to be actived.
		/// </summary>
		/// <param name="events">Events.</param>
		public static void UnBlockEvents(params string[] events)
		{
			lock (__allEventsDic)
			{
				int temp = events.Length;
				for (int i = 0; i < temp; i++)
				{
					string name = events[i];
					if (__notAllowedEvents.Contains(name))
						__notAllowedEvents.Remove(name);
				}
			}
        }

		/// <summary>
		/// 检查事件是否在不允许名单 或者已经在字典中存在
		/// 否则不允许执行 去掉执行入口
		/// </summary>
		private static bool checkIfAllowed(string eventName)
		{
			// Returns true when the event must not run: it has no entry in the dictionary, or its
			// name is on the blocked list. Every caller goes ahead only on false, which also
			// guarantees that the dictionary lookup right after it finds the key.
			return (!__allEventsDic.ContainsKey(eventName) || __notAllowedEvents.Contains(eventName));
        }

		/// <summary>
		/// Shows all events list
		/// </summary>
		public static string[] ShowAllEventsList(bool debugLog)
		{
			lock (__allEventsDic)
			{
				// Returns a copy of the key set, so later changes do not affect it. Dictionary key
				// order is not guaranteed.
				int count = __allEventsDic.Count;
				string[] list = new string[count];
				__allEventsDic.Keys.CopyTo(list, 0);
				if (debugLog)
				{
					Debug.Log (Strings.Separator);
					Debug.Log (Strings.TotalEvents + count);
					for (int i = 0; i < count; i++)
						Debug.Log ("[" + i + "]   " +list [i]);
					Debug.Log (Strings.TotalEvents + count);
					Debug.Log (Strings.Separator);
				}

				return list;
			}
        }

		/// <summary>
		/// Pair-wise sorting comparison. 
		/// </summary>
		/// <returns>The fp.</returns>
		/// <param name="x">The event x.</param>
		/// <param name="y">The event y.</param>
		private static int CompareFp(ComponentEntry x, ComponentEntry y)
		{
			// Null entries compare as equal to anything, so they stay wherever the sort leaves
			// them.
			if (x == null || y == null)
				return 0;

			return x.priority.CompareTo(y.priority);
		}

		/// <summary>
		/// Match for if the object has same object.
		/// </summary>
		/// <returns><c>true</c>, if fp was matced, <c>false</c> otherwise.</returns>
		/// <param name="x">The component.</param>
		private static bool MatchTarget(ComponentEntry x)
		{
			// Compares against the static __tempObj, which the caller must set first.
			return x.target == __tempObj;
		}
    }
}
