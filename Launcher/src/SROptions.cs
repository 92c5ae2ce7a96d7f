using System;
using System.ComponentModel;
using SRDebugger.Internal;
using SRF.Service;
using UnityEngine;

/// <summary>
/// Extend this class to add your own debugger options.
/// </summary>
/// <example>
/// <![CDATA[
/// using SRDebugger;
/// 
/// // Derive from SRDebug.OptionsBase
/// public class DebugOptions : SROptions
/// {
///     // Add options in the form of properties
///     // Include a setter to allow the debugger to change the value
///     public LogLevel MinimumLogLevel { get; set; }
/// }
/// ]]>
/// 
/// The class will be detected at startup and automatically added to the options
/// </example>
public class SROptions : INotifyPropertyChanged
{
    /// <summary>
    /// Provides access to the current options instance.
    /// This instance can be used to manipulate the current values of all options provided.
    /// </summary>
    /// <value>
    /// The current options instance.
    /// </value>
    public static SROptions Current
    {
        get { return _current; }
    }

    /// <summary>
    /// Created once when the type loads, so Current always returns this same object.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    /// <summary>
    /// Runs after the first scene loads and registers Current, so its option properties appear in
    /// the debugger.
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    public static void OnStartup()
    {
        // Register all services that provide containers
        SRServiceManager.GetService<InternalOptionsRegistry>().AddOptionContainer(Current);
    }

    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Raises the SRDebugger event and the INotifyPropertyChanged event in turn; each is skipped
    /// when it has no subscribers.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, propertyName);
        }

        if (InterfacePropertyChangedEventHandler != null)
        {
            InterfacePropertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    private event PropertyChangedEventHandler InterfacePropertyChangedEventHandler;

    /// <summary>
    /// Explicit implementation keeps the interface event apart from the public PropertyChanged,
    /// which uses a different delegate type.
    /// </summary>
    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
        add
        {
            InterfacePropertyChangedEventHandler += value;
        }

        remove
        {
            InterfacePropertyChangedEventHandler -= value;
        }
    }

    /// <summary>
    /// These nested wrappers let classes derived from SROptions use the attributes by their short
    /// names.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        public DisplayNameAttribute(string displayName) : base(displayName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : SRDebugger.IncrementAttribute
    {
        public IncrementAttribute(double increment) : base(increment)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : SRDebugger.NumberRangeAttribute
    {
        public NumberRangeAttribute(double min, double max) : base(min, max)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : SRDebugger.SortAttribute
    {
        public SortAttribute(int priority) : base(priority)
        {
        }
    }
}
