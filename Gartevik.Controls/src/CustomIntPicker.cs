/*
 * Fills a picker with an evenly spaced list of integers described by three bindable properties.
 * Whenever MinimumValue, MaximumValue or Increment changes, the registered callback calls
 * PopulateDataSource. That method rebuilds ItemsSource only once all three are set and the step is
 * positive. Errors from the rebuild go to ExceptionHandler instead of propagating.
 */
using System;
using System.Collections.Generic;
using Gartevik.Core.Exceptions;
using Xamarin.Forms;

namespace Gartevik.Controls
{
    public class CustomIntPicker : CustomPicker
    {
        /// <summary>
        /// All three properties register OnMinimumValueChanged as their change callback, so a
        /// change to any one of them rebuilds the list.
        /// </summary>
        public static BindableProperty MinimumValueProperty = BindableProperty.Create(nameof(MinimumValue), typeof(int?), typeof(CustomIntPicker), default(int?), BindingMode.OneWay, propertyChanged: OnMinimumValueChanged);

        public static BindableProperty MaximumValueProperty = BindableProperty.Create(nameof(MaximumValue), typeof(int?), typeof(CustomIntPicker), default(int?), BindingMode.OneWay, propertyChanged: OnMinimumValueChanged);

        public static BindableProperty IncrementProperty = BindableProperty.Create(nameof(Increment), typeof(int?), typeof(CustomIntPicker), default(int?), BindingMode.OneWay, propertyChanged: OnMinimumValueChanged);

        public int? MinimumValue
        {
            get { return (int?)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public int? MaximumValue
        {
            get { return (int?)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }

        public int? Increment
        {
            get { return (int?)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// The cast skips any bindable that is not a CustomIntPicker, in which case nothing
        /// happens.
        /// </summary>
        static void OnMinimumValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var customIntPicker = bindable as CustomIntPicker;
                if (customIntPicker != null)
                    customIntPicker.PopulateDataSource();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        static void OnMaximumValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var customIntPicker = bindable as CustomIntPicker;
                if (customIntPicker != null)
                    customIntPicker.PopulateDataSource();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        static void OnIncrementValueChanged(BindableObject bindable, object oldValue, object newValue)
        {
            try
            {
                var customIntPicker = bindable as CustomIntPicker;
                if (customIntPicker != null)
                    customIntPicker.PopulateDataSource();
            }
            catch (Exception e)
            {
                ExceptionHandler.HandleException(e);
            }
        }

        public CustomIntPicker()
        {
        }

        /// <summary>
        /// Leaves ItemsSource untouched unless all three values are set and Increment is positive,
        /// so setting them one at a time produces a list only when the last one arrives.
        /// </summary>
        public void PopulateDataSource()
        {
            try
            {
                if (MinimumValue.HasValue)
                {
                    if (MaximumValue.HasValue)
                    {
                        // A zero or negative step would never carry i past MaximumValue, so it is
                        // rejected here.
                        if (Increment.HasValue && Increment.Value > 0)
                        {
                            var customList = new List<int>();

                            // Both ends are inclusive: Minimum 0, Maximum 10, Increment 5 gives 0,
                            // 5, 10, while Increment 4 gives 0, 4, 8. If Minimum exceeds Maximum,
                            // the list is empty.
                            for (var i = MinimumValue.Value; i <= MaximumValue.Value; i += Increment.Value)
                                customList.Add(i);

                            // Each rebuild assigns a new list in place of the previous ItemsSource
                            // rather than editing the old one.
                            ItemsSource = customList;
                        }
                    }
                }
            }
            catch (Exception excp)
            {
                ExceptionHandler.HandleException(excp);
            }
        }
    }
}
