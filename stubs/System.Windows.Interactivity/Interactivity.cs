// Stand-in for System.Windows.Interactivity, which no package registry here serves: only the
// members that Torritix.ControlLibrary's ShowDialog uses.
using System;

namespace System.Windows.Interactivity
{
    /// <summary>
    /// An action that a trigger runs on the element it is attached to.
    /// </summary>
    public abstract class TriggerAction<T> : DependencyObject where T : DependencyObject
    {
        /// <summary>
        /// The element the action is attached to.
        /// </summary>
        protected T AssociatedObject { get; private set; }

        /// <summary>
        /// Runs the action.
        /// </summary>
        protected abstract void Invoke(object parameter);
    }

    /// <summary>
    /// A trigger that runs its actions when the named event of its element is raised.
    /// </summary>
    public class EventTrigger
    {
    }

    /// <summary>
    /// Names the trigger that an action gets when XAML attaches it to an element of the target type without one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DefaultTriggerAttribute : Attribute
    {
        public DefaultTriggerAttribute(Type targetType, Type triggerType, object parameter)
        {
            TargetType = targetType;
            TriggerType = triggerType;
            Parameters = new[] { parameter };
        }

        public Type TargetType { get; private set; }

        public Type TriggerType { get; private set; }

        public object[] Parameters { get; private set; }
    }
}
