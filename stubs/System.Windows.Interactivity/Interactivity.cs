// Stand-in for System.Windows.Interactivity, which no package registry here serves: only the
// members that Torritix.ControlLibrary's ShowDialog and the XAML that attaches it use.
using System;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/expression/2010/interactivity", "System.Windows.Interactivity")]

namespace System.Windows.Interactivity
{
    /// <summary>
    /// An action that a trigger runs on the element it is attached to.
    /// </summary>
    public abstract class TriggerAction : DependencyObject
    {
        internal DependencyObject Element { get; set; }

        /// <summary>
        /// Runs the action.
        /// </summary>
        protected abstract void Invoke(object parameter);

        internal void CallInvoke(object parameter)
        {
            Invoke(parameter);
        }
    }

    /// <summary>
    /// An action for elements of type T.
    /// </summary>
    public abstract class TriggerAction<T> : TriggerAction where T : DependencyObject
    {
        /// <summary>
        /// The element the action is attached to.
        /// </summary>
        protected T AssociatedObject
        {
            get { return (T)Element; }
        }
    }

    /// <summary>
    /// A trigger that runs its actions each time the named event of its element is raised.
    /// </summary>
    [ContentProperty("Actions")]
    public class EventTrigger : DependencyObject
    {
        private readonly Collection<TriggerAction> _actions = new Collection<TriggerAction>();
        private DependencyObject _element;

        public string EventName { get; set; }

        public Collection<TriggerAction> Actions
        {
            get { return _actions; }
        }

        internal void Attach(DependencyObject element)
        {
            _element = element;
            foreach (TriggerAction action in _actions)
            {
                action.Element = element;
            }
            EventInfo namedEvent = element.GetType().GetEvent(EventName);
            MethodInfo handler = typeof(EventTrigger).GetMethod("OnEvent", BindingFlags.Instance | BindingFlags.NonPublic);
            namedEvent.AddEventHandler(element, Delegate.CreateDelegate(namedEvent.EventHandlerType, this, handler));
        }

        private void OnEvent(object sender, EventArgs e)
        {
            foreach (TriggerAction action in _actions)
            {
                action.Element = _element;
                action.CallInvoke(e);
            }
        }
    }

    /// <summary>
    /// The triggers of an element; each added trigger is attached to it.
    /// </summary>
    public class TriggerCollection : Collection<EventTrigger>
    {
        private readonly DependencyObject _element;

        internal TriggerCollection(DependencyObject element)
        {
            _element = element;
        }

        protected override void InsertItem(int index, EventTrigger item)
        {
            base.InsertItem(index, item);
            item.Attach(_element);
        }
    }

    /// <summary>
    /// Holds the Interaction.Triggers attached collection.
    /// </summary>
    public static class Interaction
    {
        private static readonly DependencyProperty TriggersProperty = DependencyProperty.RegisterAttached("ShadowTriggers", typeof(TriggerCollection), typeof(Interaction));

        public static TriggerCollection GetTriggers(DependencyObject obj)
        {
            TriggerCollection triggers = (TriggerCollection)obj.GetValue(TriggersProperty);
            if (triggers == null)
            {
                triggers = new TriggerCollection(obj);
                obj.SetValue(TriggersProperty, triggers);
            }
            return triggers;
        }
    }

    /// <summary>
    /// Names the trigger that an action gets when XAML attaches it to an element of the target type without one.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class DefaultTriggerAttribute : Attribute
    {
        public DefaultTriggerAttribute(Type targetType, Type triggerType, object parameter)
        {
        }
    }
}
