// Stand-in for the renderer classes of the Xamarin.Forms Android platform (ViewRenderer, EntryRenderer,
// EditorRenderer, DatePickerRenderer, FormsEditText, ElementChangedEventArgs): a renderer joins an
// element to its native view, creating the view when the element is set and following the element's
// property changes, as the head project's custom renderers expect.
using System;
using System.ComponentModel;
using AContext = Android.Content.Context;
using AView = Android.Views.View;
using AEditText = Android.Widget.EditText;

namespace Xamarin.Forms.Platform.Android
{
    /// <summary>
    /// The native side of an element.
    /// </summary>
    public interface IVisualElementRenderer : IRegisterable
    {
        VisualElement Element { get; }

        /// <summary>
        /// The native view.
        /// </summary>
        AView View { get; }

        void SetElement(VisualElement element);
    }

    public class ElementChangedEventArgs<TElement> : EventArgs where TElement : Element
    {
        public ElementChangedEventArgs(TElement oldElement, TElement newElement)
        {
            OldElement = oldElement;
            NewElement = newElement;
        }

        public TElement OldElement { get; }

        public TElement NewElement { get; }
    }

    /// <summary>
    /// A renderer of an element of type TView with a native control of type TNativeView.
    /// </summary>
    public abstract class ViewRenderer<TView, TNativeView> : AView, IVisualElementRenderer
        where TView : View where TNativeView : AView
    {
        protected ViewRenderer(AContext context) : base(context)
        {
        }

        public TView Element { get; private set; }

        public TNativeView Control { get; private set; }

        VisualElement IVisualElementRenderer.Element => Element;

        AView IVisualElementRenderer.View => Control;

        /// <summary>
        /// Joins the renderer to an element: OnElementChanged creates the native control.
        /// </summary>
        public void SetElement(VisualElement element)
        {
            var oldElement = Element;
            if (oldElement != null)
            {
                oldElement.PropertyChanged -= OnElementPropertyChangedHandler;
            }

            Element = (TView)element;
            if (Element != null)
            {
                Element.PropertyChanged += OnElementPropertyChangedHandler;
            }

            OnElementChanged(new ElementChangedEventArgs<TView>(oldElement, Element));
        }

        void OnElementPropertyChangedHandler(object sender, PropertyChangedEventArgs e)
        {
            OnElementPropertyChanged(sender, e);
        }

        /// <summary>
        /// The native control for the element; null for a renderer without one.
        /// </summary>
        protected virtual TNativeView CreateNativeControl()
        {
            return default(TNativeView);
        }

        protected void SetNativeControl(TNativeView control)
        {
            Control = control;
        }

        /// <summary>
        /// A new element: the native control is made (once) and takes the element's background.
        /// </summary>
        protected virtual void OnElementChanged(ElementChangedEventArgs<TView> e)
        {
            if (e.NewElement == null)
            {
                return;
            }

            if (Control == null)
            {
                var control = CreateNativeControl();
                if (control != null)
                {
                    SetNativeControl(control);
                }
            }
            UpdateBackgroundColor();
        }

        protected virtual void OnElementPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == VisualElement.BackgroundColorProperty.PropertyName)
            {
                UpdateBackgroundColor();
            }
        }

        protected virtual void UpdateBackgroundColor()
        {
            Control?.SetBackgroundColor(Element.BackgroundColor.ToAndroid());
        }
    }

    /// <summary>
    /// The text field of entries and editors.
    /// </summary>
    public class FormsEditText : AEditText
    {
        public FormsEditText(AContext context) : base(context)
        {
        }
    }

    public class EntryRenderer : ViewRenderer<Entry, FormsEditText>
    {
        public EntryRenderer(AContext context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl()
        {
            return new FormsEditText(Context);
        }
    }

    public class EditorRenderer : ViewRenderer<Editor, FormsEditText>
    {
        public EditorRenderer(AContext context) : base(context)
        {
        }

        protected override FormsEditText CreateNativeControl()
        {
            return new FormsEditText(Context);
        }
    }

    public class DatePickerRenderer : ViewRenderer<DatePicker, AEditText>
    {
        public DatePickerRenderer(AContext context) : base(context)
        {
        }

        protected override AEditText CreateNativeControl()
        {
            return new AEditText(Context);
        }
    }
}
