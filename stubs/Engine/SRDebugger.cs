// Stand-in for the SRDebugger plug-in and its SRF services: the options registry and the option
// attributes. The debugger panel itself is not drawn; option changes are logged.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

public delegate void SROptionsPropertyChanged(object sender, string propertyName);

public static class SRDebug
{
    public static void Init() => Debug.Log("SRDebugger initialised");
}

namespace SRDebugger
{
    /// <summary>
    /// These attributes drop their arguments in this stub, while SRDebugger uses them to lay out
    /// its options panel.
    /// </summary>
    public class IncrementAttribute : Attribute
    {
        public IncrementAttribute(double increment)
        {
        }
    }

    public class NumberRangeAttribute : Attribute
    {
        public NumberRangeAttribute(double min, double max)
        {
        }
    }

    public class SortAttribute : Attribute
    {
        public SortAttribute(int priority)
        {
        }
    }
}

namespace SRDebugger.Internal
{
    public class InternalOptionsRegistry
    {
        readonly List<object> containers = new List<object>();

        public void AddOptionContainer(object obj)
        {
            containers.Add(obj);
            Debug.Log("options container added: " + obj.GetType().Name);
            if (obj is INotifyPropertyChanged notifier)
            {
                notifier.PropertyChanged += (sender, e) => Debug.Log("option changed: " + e.PropertyName);
            }
        }
    }
}

namespace SRF.Service
{
    public static class SRServiceManager
    {
        static readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static T GetService<T>() where T : class, new()
        {
            if (!services.TryGetValue(typeof(T), out var service)) services[typeof(T)] = service = new T();
            return (T)service;
        }
    }
}
