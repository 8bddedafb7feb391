/*
 * Bridges a view event to an ICommand by reflection. Attaching looks up the event by name on the
 * view's runtime type and hooks a delegate built from OnEvent; detaching unhooks it. The delegate
 * is kept in _eventHandler so the same instance can be removed later. Changing EventName while
 * attached moves the hook from the old event to the new one. The view's BindingContext is copied
 * at attach and again on each change, so Command bindings resolve against the view's context.
 */
using System;
using System.Reflection;
using System.Windows.Input;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Core.Behaviors
{
    /// <summary>
    /// Runs Command whenever the event named EventName is raised on the view it is attached to.
    /// The command gets the event's arguments as its parameter; its binding follows the view's
    /// BindingContext.
    /// </summary>
    public class EventToCommandBehavior : Behavior<View>
    {
        #region Properties

        public static readonly BindableProperty EventNameProperty = BindableProperty.Create(nameof(EventName), typeof(string), typeof(EventToCommandBehavior), null, propertyChanged: OnEventNameChanged);

        public static readonly BindableProperty CommandProperty = BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(EventToCommandBehavior), null);

        /// <summary>
        /// Name of the view's event, e.g. "TextChanged".
        /// </summary>
        public string EventName
        {
            get => (string)GetValue(EventNameProperty);
            set => SetValue(EventNameProperty, value);
        }

        public ICommand Command
        {
            get => (ICommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        /// <summary>
        /// The view the behavior is attached to.
        /// </summary>
        public View AssociatedObject { get; private set; }

        /// <summary>
        /// The delegate currently hooked to the view, or null when none is. Unhooking needs this
        /// exact instance.
        /// </summary>
        private Delegate _eventHandler;

        #endregion

        #region Attach and detach

        protected override void OnAttachedTo(View bindable)
        {
            try
            {
                base.OnAttachedTo(bindable);
                AssociatedObject = bindable;
                // The context is copied now because BindingContextChanged reports only later
                // changes.
                BindingContext = bindable.BindingContext;
                bindable.BindingContextChanged += OnBindingContextChanged;
                // This must come after AssociatedObject is set, because RegisterEvent returns
                // early without it. An EventName set in XAML before attaching is skipped by
                // OnEventNameChanged and hooked here.
                RegisterEvent(EventName);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw;
            }
        }

        protected override void OnDetachingFrom(View bindable)
        {
            try
            {
                // This unhooks while AssociatedObject is still set, because DeregisterEvent needs
                // it.
                DeregisterEvent(EventName);
                bindable.BindingContextChanged -= OnBindingContextChanged;
                AssociatedObject = null;
                base.OnDetachingFrom(bindable);
            }
            catch (Exception ex)
            {
                ExceptionHandler.LogException(ex);
                throw;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Hooks the named event of the view; an unknown name throws ArgumentException.
        /// </summary>
        private void RegisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || AssociatedObject == null)
            {
                return;
            }

            EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            if (eventInfo == null)
            {
                // A thrown exception here makes attaching fail; OnAttachedTo logs it and rethrows
                // it.
                throw new ArgumentException(string.Format("EventToCommandBehavior: Can't register the '{0}' event.", name));
            }

            // OnEvent takes (object, object), so a single method can serve any event type.
            // Creating the delegate accepts this because reference-type parameters bind
            // contravariantly, for example to EventHandler<TextChangedEventArgs>.
            MethodInfo methodInfo = typeof(EventToCommandBehavior).GetTypeInfo().GetDeclaredMethod(nameof(OnEvent));
            _eventHandler = methodInfo.CreateDelegate(eventInfo.EventHandlerType, this);
            eventInfo.AddEventHandler(AssociatedObject, _eventHandler);
        }

        private void DeregisterEvent(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || AssociatedObject == null || _eventHandler == null)
            {
                return;
            }

            EventInfo eventInfo = AssociatedObject.GetType().GetRuntimeEvent(name);
            eventInfo?.RemoveEventHandler(AssociatedObject, _eventHandler);
            // The stored delegate is cleared even when the name no longer resolves, so a second
            // call does nothing.
            _eventHandler = null;
        }

        private void OnEvent(object sender, object eventArgs)
        {
            try
            {
                // The event's arguments go to both CanExecute and Execute. A command bound to
                // TextChanged therefore receives TextChangedEventArgs.
                if (Command != null && Command.CanExecute(eventArgs))
                {
                    Command.Execute(eventArgs);
                }
            }
            catch (Exception ex)
            {
                // The exception is handled rather than rethrown, so a failing command does not
                // propagate into the code that raised the event.
                ExceptionHandler.HandleException(ex);
            }
        }

        private static void OnEventNameChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var behavior = (EventToCommandBehavior)bindable;
            if (behavior.AssociatedObject == null)
            {
                return;
            }

            // The old event is unhooked before the new one is hooked. Changing "Focused" to
            // "Unfocused" leaves only one handler, on Unfocused.
            behavior.DeregisterEvent((string)oldValue);
            behavior.RegisterEvent((string)newValue);
        }

        private void OnBindingContextChanged(object sender, EventArgs e)
        {
            // Keeps Command's binding source in step when the view's context is replaced.
            BindingContext = AssociatedObject?.BindingContext;
        }

        #endregion
    }
}
