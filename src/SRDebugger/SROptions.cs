using System;
using SRF;
using UnityEngine;

namespace SRDebugger
{
    public class SROptions
    {
        /// <summary>
        /// This is a single shared instance, created when the type loads; Current always returns
        /// it.
        /// </summary>
        private static readonly SROptions _current = new SROptions();

        /// <summary>
        /// Sets the bounds of a numeric option. Min and Max are stored as given, with no check that
        /// min &lt;= max.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public sealed class NumberRangeAttribute : Attribute
        {
            /// <summary>
            /// These fields are read through reflection, so they are marked to keep them from being
            /// reported as unused.
            /// </summary>
            [UsedImplicitly] public readonly double Max;
            [UsedImplicitly] public readonly double Min;

            public NumberRangeAttribute(double min, double max)
            {
                this.Min = min;
                this.Max = max;
            }
        }

        /// <summary>
        /// Sets the step by which a numeric option changes.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property)]
        public sealed class IncrementAttribute : Attribute
        {
            [UsedImplicitly] public readonly double Increment;

            public IncrementAttribute(double increment)
            {
                this.Increment = increment;
            }
        }

        /// <summary>
        /// Options are ordered by this priority value.
        /// </summary>
        [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
        public sealed class SortAttribute : Attribute
        {
            [UsedImplicitly] public readonly int SortPriority;

            public SortAttribute(int priority)
            {
                this.SortPriority = priority;
            }
        }

        /// <summary>
        /// Instructs SRDebugger to rename an option, the same logic for case sensitivity following the following pattern
        /// -  Strings with more than one upper case letter will be left alone (.NET, IP)
        /// -  Strings with a single uppercase letter are split at that point (KeyCode will become Key Code, RedSquare will become Red Square)
        /// </summary>
        [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
        public sealed class DisplayNameAttribute : Attribute
        {
            [UsedImplicitly] public readonly string Name;

            public DisplayNameAttribute(string name)
            {
                this.Name = name;
            }
        }

        /// <summary>
        /// Gets the current options instance.
        /// Property changes should call OnPropertyChanged()
        /// </summary>
        public static SROptions Current
        {
            get { return _current; }
        }

        public event SROptionsPropertyChanged PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            // The handler is copied first so that an unsubscribe between the check and the call
            // cannot lead to a null invocation. With no subscribers this does nothing.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, propertyName);
            }
        }
    }
}
